/*
 * A sign post whose own logic only reads older saves' message data into the object's DialogInfo.
 * Saves at or after DialogInfoAddedToTerrainObject are fully handled by the base Load. Older saves
 * may hold a message count and strings, then a flag choosing ShowAlways or ShowOnMouseover, each
 * read only if that version wrote it.
 */
using System.Text;

namespace LanleVo.Simulation
{
    class WOSignPost : TerrainObject
    {
        public WOSignPost()
        {
        }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
        }

        public override void Load(Serializer serializer, World world, MapDesc mapDesc)
        {
            base.Load(serializer, world, mapDesc);

            if (serializer.SaveVersion >= SaveVersion.DialogInfoAddedToTerrainObject)
            {
                return;
            }

            if (serializer.SaveVersion >= SaveVersion.AddedMessageSavingToSignPosts)
            {
                // Turning this on creates DialogInfo if it is null, so Messages exists for the
                // adds below.
                UseDialogInfo = true;
                int messageCount = serializer.GetInt();
                for (int i = 0; i < messageCount; i++)
                {
                    DialogInfo.Messages.Add(serializer.GetString());
                }
            }

            if (serializer.SaveVersion >= SaveVersion.AddedShowAlwaysToSignPost)
            {
                bool isClassic = serializer.GetBoolean();
                // The flag being true selects ShowAlways; false selects ShowOnMouseover.
                DialogInfo.SetDialogInfoType(isClassic ? DialogInfoType.ShowAlways : DialogInfoType.ShowOnMouseover);
            }
        }
    }
}
