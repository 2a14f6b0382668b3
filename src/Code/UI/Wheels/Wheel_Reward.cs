/*
 * Holds one wheel slot: a slot id and an optional item id fixed by the constructor, plus a
 * description, subtitle and rare flag that Wheel_Manager fills in after construction.
 */
namespace Code.UI.Wheels
{
    public class Wheel_Reward {
        private readonly int _slotId;

        private bool _rareItem;

        /// <summary>
        /// Null when the single-argument constructor is used.
        /// </summary>
        private readonly int?  _itemId;
        public int? ItemId => _itemId;
        
        private string _description;
        public string Description {
            get => _description;
            set => _description = value;
        }
        
        private string _subtitle;
        public string Subtitle {
            get => _subtitle;
            set => _subtitle = value;
        }

        public bool RareItem {
            get => _rareItem;
            set => _rareItem = value;
        }

        public Wheel_Reward(int slotId, int itemId) {
            _slotId = slotId;
            _itemId = itemId;
        }
        
        public Wheel_Reward(int slotId) {
            _slotId = slotId;
        }
        
        public int SlotId => _slotId;

        /// <summary>
        /// Lists slot, item, description and subtitle; the rare flag is not included.
        /// </summary>
        public override string ToString() {
            return $"{nameof(_slotId)}: {_slotId}, {nameof(_itemId)}: {_itemId}, {nameof(_description)}: {_description}, {nameof(_subtitle)}: {_subtitle}";
        }
    }
}
