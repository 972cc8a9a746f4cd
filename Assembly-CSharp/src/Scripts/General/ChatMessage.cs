/*
 * Holds one chat line: the sender's player index, the text, a world location, and a timestamp. It
 * writes and reads the line through a Serializer. Load reads the fields in Save's order, with the
 * location as two floats, X then Y.
 */
namespace LanleVo.Simulation
{
    public class ChatMessage
    {
        public int playerIndex;
        public string message;
        public WorldLoc loc;
        public float timestamp;

        public ChatMessage(int playerIndex, string message, WorldLoc loc, float timestamp)
        {
            this.playerIndex = playerIndex;
            this.message = message;
            this.loc = loc;
            this.timestamp = timestamp;
        }

        /// <summary>
        /// Leaves every field at its default, for Load to fill in.
        /// </summary>
        public ChatMessage()
        {

        }

        internal void Save(Serializer serializer)
        {
            serializer.Add(playerIndex);
            serializer.Add(message);
            serializer.Add(loc.X);
            serializer.Add(loc.Y);
            serializer.Add(timestamp);
        }

        internal void Load(Serializer serializer)
        {
            playerIndex = serializer.GetInt();
            message = serializer.GetString();
            float x = serializer.GetFloat();
            float y = serializer.GetFloat();
            timestamp = serializer.GetFloat();
            // The location is rebuilt only after the timestamp is read, because X and Y come
            // before the timestamp in the stream.
            loc = new WorldLoc(x, y);
        }
    }
}
