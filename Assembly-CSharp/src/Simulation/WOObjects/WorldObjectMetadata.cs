/*
 * Placement data for an object, a custom string and a rotation, written and read in that same
 * order; Init applies the rotation.
 */
namespace LanleVo.Simulation
{
    public class WorldObjectMetadata
    {
        public string CustomData { get; set; }

        public int Rotation { get; set; }

        public void Save(Serializer serializer)
        {
            serializer.Add(CustomData);
            serializer.Add(Rotation);
        }

        public void Load(Serializer serializer)
        {
            CustomData = serializer.GetString();
            Rotation = serializer.GetInt();
        }
    }
}
