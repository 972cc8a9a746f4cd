/*
 * A tower that keeps a list of integer votes and a melted-cell count. VotesAgainst is created in
 * Init, and Save writes it as a count followed by each value. Load reads the same layout only when
 * the save version has it, appending to the list Init made. MeltRatio divides MeltedCells by
 * MeltingPotential.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    public class WOTower : TerrainObject
    {
        public const int NumVotesRequired = 3;

        public WOTower()
        {
        }

        public int MeltedCells
        {
            get; set;
        }

        public List<int> VotesAgainst
        {
            get; private set;
        }

        public override void Init(World world, WODescPackage woDescPackage, WorldObjectMetadata metadata, int playerIndex, int objectID, bool isGhost, bool isTutorialObject)
        {
            base.Init(world, woDescPackage, metadata, playerIndex, objectID, isGhost, isTutorialObject);

            VotesAgainst = new List<int>();
        }

        public float MeltRatio(Game game)
        {
            // The float cast keeps the fraction; e.g. 3 melted cells over a potential of 12 give
            // 0.25.
            return (float) MeltedCells / MeltingPotential(game);
        }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            serializer.Add(VotesAgainst.Count);
            foreach (var vote in VotesAgainst)
            {
                serializer.Add(vote);
            }
        }

        public override void Load(Serializer serializer, World world, MapDesc mapDesc)
        {
            base.Load(serializer, world, mapDesc);
            
            if (serializer.SaveVersion >= SaveVersion.TowerDemolition)
            {
                int numVotes = serializer.GetInt();
                for (int i = 0; i < numVotes; i++)
                {
                    // The list must already exist from Init, because Load only appends to it.
                    VotesAgainst.Add(serializer.GetInt());
                }
            }
        }
    }

}
