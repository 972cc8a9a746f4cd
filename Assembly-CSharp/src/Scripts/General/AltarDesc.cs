/*
 * Describes an altar's configuration: its behavior, input and output limits, tick and beat timing,
 * input slots, offering slots, an optional output slot, and icons. AltarSlotDesc is one slot,
 * naming a good and a placement offset. Both classes can be built from config XML, copied from
 * another instance, or read from a Serializer stream written by Save. The stream constructors read
 * fields in exactly the order Save writes them. A desc built from XML always has an OutputGood
 * object. A copy or a stream read may leave OutputGood null.
 */
using System.Collections.Generic;
using System.Xml;

namespace LanleVo.Simulation
{
    public class AltarSlotDesc
    {
        /// <summary>
        /// Copies all three values; Good is a string and the offsets are floats.
        /// </summary>
        public AltarSlotDesc(AltarSlotDesc other)
        {
            Good = other.Good;
            OffsetX = other.OffsetX;
            OffsetY = other.OffsetY;
        }

        /// <summary>
        /// Reads good, X, then Y, the order AltarSlotDesc.Save writes them.
        /// </summary>
        public AltarSlotDesc(Serializer serializer)
        {
            Good = serializer.GetString();
            OffsetX = serializer.GetFloat();
            OffsetY = serializer.GetFloat();
        }

        public AltarSlotDesc(XmlNode node, int configSet)
        {
            // A null node leaves Good null and the offsets at zero. Save writes a null Good as an
            // empty string, so after a round trip it reads back as "".
            if (node == null) {
                return;
            }

            Good = HelperFunctions.GetStringValueInElement(node, "Good", string.Empty, configSet);
            OffsetX = HelperFunctions.GetFloatValueInElement(node, "OffsetX", 0f, configSet);
            OffsetY = HelperFunctions.GetFloatValueInElement(node, "OffsetY", 0f, configSet);
        }

        public string Good { get; private set; }
        public float OffsetX { get; private set; }
        public float OffsetY { get; private set; }

        public void Save(Serializer serializer)
        {
            serializer.Add(Good ?? string.Empty);
            serializer.Add(OffsetX);
            serializer.Add(OffsetY);
        }
    }

    public class AltarDesc
    {
        public AltarDesc(AltarDesc other)
        {
            AltarBehavior = other.AltarBehavior;
            OutputLimit = other.OutputLimit;
            InputLimit = other.InputLimit;
            TicksPerBeat = other.TicksPerBeat;
            MinOutputBeats = other.MinOutputBeats;
            CraftingBeats = other.CraftingBeats;

            // The lists are new, but they hold the same AltarSlotDesc objects as other; only
            // OutputGood is copied into a new instance.
            InputSlots = new List<AltarSlotDesc>(other.InputSlots);
            InputAnyOrder = other.InputAnyOrder;

            Offerings = new List<AltarSlotDesc>(other.Offerings);

            if (other.OutputGood != null) {
                OutputGood = new AltarSlotDesc(other.OutputGood);
            }

            RoofIcon = other.RoofIcon;
            IconGood = other.IconGood;
        }

        public AltarDesc(Serializer serializer)
        {
            // The behavior is stored by enum name, and Enum.Parse throws when the name is not a
            // member, so renaming a member breaks reading streams that hold the old name.
            AltarBehavior = (AltarBehavior)System.Enum.Parse(typeof(AltarBehavior), serializer.GetString());
            OutputLimit = serializer.GetInt();
            InputLimit = serializer.GetInt();
            TicksPerBeat = serializer.GetInt();
            MinOutputBeats = serializer.GetInt();
            CraftingBeats = serializer.GetInt();
            int inputSlots = serializer.GetInt();
            // The count read from the stream becomes the initial capacity, and then exactly that
            // many slots are read.
            InputSlots = new List<AltarSlotDesc>(inputSlots);
            for (int i = 0; i < inputSlots; i++)
            {
                InputSlots.Add(new AltarSlotDesc(serializer));
            }
            InputAnyOrder = serializer.GetBoolean();
            int offerings = serializer.GetInt();
            Offerings = new List<AltarSlotDesc>(offerings);
            for (int i = 0; i < offerings; i++)
            {
                Offerings.Add(new AltarSlotDesc(serializer));
            }
            
            // The boolean that Save writes tells whether an output slot follows.
            if (serializer.GetBoolean())
            {
                OutputGood = new AltarSlotDesc(serializer);
            }

            RoofIcon = serializer.GetString();

            // IconGood is read only when the stream's SaveVersion is at least
            // AddedIconForCraftingAltars; below that it stays null. Save always writes it.
            if (serializer.SaveVersion >= SaveVersion.AddedIconForCraftingAltars) {
                IconGood = serializer.GetString();
            }
        }

        public AltarDesc(XmlNode node, int configSet)
        {
            AltarBehavior = HelperFunctions.GetEnumValueInElement(node, "Behavior", AltarBehavior.Unknown, configSet);
            TicksPerBeat = HelperFunctions.GetIntValueInElement(node, "TicksPerBeat", 0, configSet);
            MinOutputBeats = HelperFunctions.GetIntValueInElement(node, "MinOutputBeats", 0, configSet);
            CraftingBeats = HelperFunctions.GetIntValueInElement(node, "CraftingBeats", 0, configSet);  
            OutputLimit = HelperFunctions.GetIntValueInElement(node, "OutputLimit", 0, configSet);
            InputLimit = HelperFunctions.GetIntValueInElement(node, "InputLimit", 0, configSet);
            // InputAnyOrder defaults to true when the element is missing, while the int settings
            // default to 0.
            InputAnyOrder = HelperFunctions.GetBoolValueInElement(node, "InputAnyOrder", true, configSet);
            RoofIcon = HelperFunctions.GetStringValueInElement(node, "RoofIcon", string.Empty, configSet);
            IconGood = HelperFunctions.GetStringValueInElement(node, "IconGood", string.Empty, configSet);
            
            // An output slot is created even without an Output element; in that case its Good is
            // null.
            OutputGood = new AltarSlotDesc(node.SelectSingleNode("Output"), configSet);

            InputSlots = new List<AltarSlotDesc>();
            Offerings = new List<AltarSlotDesc>();

            var inputNodes = node.SelectNodes("Inputs/Input");
            if (inputNodes != null)
            {
                foreach (var node1 in inputNodes)
                {
                    // Input slots are kept even when their Good is empty; offerings below skip
                    // such entries.
                    AltarSlotDesc input = new AltarSlotDesc(node1 as XmlNode, configSet);
                    InputSlots.Add(input);
                }
            }

            inputNodes = node.SelectNodes("Offering/Offer");
            if (inputNodes != null)
            {
                foreach (var node1 in inputNodes)
                {
                    AltarSlotDesc offering = new AltarSlotDesc(node1 as XmlNode, configSet);
                    // Offer entries with no good are dropped, so Offerings holds only named goods.
                    if (string.IsNullOrEmpty(offering.Good))
                    {
                        continue;
                    }
                    Offerings.Add(offering);
                }
            }
        }

        public AltarBehavior AltarBehavior { get; private set; }
        public int OutputLimit { get; private set; }
        public int InputLimit { get; private set; }
        public int TicksPerBeat { get; private set; }
        public int MinOutputBeats { get; private set; }
        public int CraftingBeats { get; private set; }
        public List<AltarSlotDesc> InputSlots { get; private set; }
        public bool InputAnyOrder { get; private set; }
        public List<AltarSlotDesc> Offerings { get; private set; }
        public AltarSlotDesc OutputGood { get; private set; }
        public string RoofIcon { get; private set; }
        public string IconGood { get; private set; }

        /// <summary>
        /// Always returns the constant "Unknown".
        /// </summary>
        public string Description
        {
            get { return "Unknown"; }
        }

        public void Save(Serializer serializer)
        {
            serializer.Add(AltarBehavior.ToString());
            serializer.Add(OutputLimit);
            serializer.Add(InputLimit);
            serializer.Add(TicksPerBeat);
            serializer.Add(MinOutputBeats);
            serializer.Add(CraftingBeats);
            serializer.Add(InputSlots.Count);
            foreach (AltarSlotDesc inputSlot in InputSlots)
            {
                inputSlot.Save(serializer);
            }
            serializer.Add(InputAnyOrder);
            serializer.Add(Offerings.Count);
            foreach (AltarSlotDesc inputSlot in Offerings)
            {
                inputSlot.Save(serializer);
            }
            // A presence flag comes before the output slot so that the stream constructor knows
            // whether to read one.
            if (OutputGood == null)
            {
                serializer.Add(false);    
            }
            else
            {
                serializer.Add(true);
                OutputGood.Save(serializer);
            }
            // Null strings are written as empty ones, so the reader gets "" back.
            serializer.Add(RoofIcon ?? string.Empty);
            serializer.Add(IconGood ?? string.Empty);
        }
    }
}
