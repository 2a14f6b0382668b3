/*
 * Turns a comma-separated reward string into Wheel_Reward objects. It fills in each reward's text
 * and rarity from fixed tables keyed by slot id and, for item slots, by item id. Each entry is
 * either a bare slot id, or a slot id and an item id joined by a dash. The description and
 * subtitle tables return null for ids they do not list, and some slots map to an empty subtitle.
 */
using System;
using System.Collections.Generic;
using static Assets.Code.Auxiliary.Util;

namespace Code.UI.Wheels
{
    public class Wheel_Manager {

        /// <summary>
        /// Example: "3-22086,17" yields slot 3 with item 22086, rare and described by its item
        /// entry, then slot 17 with no item, not rare and described by its slot entry. Empty pieces
        /// from doubled commas or dashes are dropped. A non-numeric piece makes int.Parse throw,
        /// and parts after a second dash are ignored. An empty string gives an empty list.
        /// </summary>
        public List<Wheel_Reward> ParseRewardsList(string listToParse) {
            var list = new List<Wheel_Reward>();
            
            var rewards = listToParse.Split(',', StringSplitOptions.RemoveEmptyEntries);

            foreach (var reward in rewards) {
                var split = reward.Split('-', StringSplitOptions.RemoveEmptyEntries);
                // With a single part, the reward has no item id and ItemId stays null.
                var wheelReward = split.Length > 1 ? new Wheel_Reward(int.Parse(split[0]),int.Parse(split[1])) : new Wheel_Reward(int.Parse(split[0]));
                // -1 marks a missing item for IsRareItem, which then answers false unless the slot
                // is 26.
                wheelReward.RareItem = IsRareItem(wheelReward.SlotId,wheelReward.ItemId.HasValue ? wheelReward.ItemId.Value : -1);
                
                // A missing item becomes 0 here. Only the item slots look at it, and 0 has no
                // entry, so their description comes out null.
                wheelReward.Description = GetDescription(wheelReward.SlotId, wheelReward.ItemId is not null ? wheelReward.ItemId.Value : 0);
                wheelReward.Subtitle = GetSubtitle(wheelReward.SlotId);

                list.Add(wheelReward);
            }
            
            return list;
        }

        /// <summary>
        /// Slots 1 to 5, 21, 22 and 26 are item slots and take their text from the item id. The
        /// other listed slots use a fixed text per slot, and slots absent from the switch return
        /// null.
        /// </summary>
        private string GetDescription(int slotId, int itemId) {
            switch (slotId) {
                case 1: case 2: case 3: case 4:
                case 5: case 21: case 22: case 26:
                    return GetItemDescription(itemId);
                case 6: return "5 משחקי ניו יורק";
                case 7: return "5 משחקי לונדון";
                case 8: return "מונית ניו יורק ליום";
                case 9: return "מונית לונדון ליום";
                case 10: return "יום מנוי מתנה";
                case 11: return "5 ימי מנוי מתנה";
                case 12: return "7 ימי מנוי מתנה";
                case 13: return "10 ימי מנוי מתנה";
                case 14: return "14 ימי מנוי מתנה";
                case 15: return "חודש מנוי מתנה";
                case 16: return "3 סיבובי גלגל מתנה";
                case 17: return "200,000 מטבעות qualeria";
                case 18: return "100,000 מטבעות qualeria";
                case 19: return "25,000 מטבעות qualeria";
                case 20: return "5,000 מטבעות qualeria";
                case 23: return "750 מיקאש";
                case 24: return "1,500 מיקאש";
                case 25: return "5,000 מיקאש";
                default: return null;
            }
        }

        /// <summary>
        /// Empty string and null differ here: slots listed with string.Empty get a blank subtitle,
        /// while unlisted slots get null.
        /// </summary>
        private string GetSubtitle(int slotId) {
            switch (slotId) {
                case 1: return "תוכלו להפעיל את האמוטיקון במהלך המשחק";
                case 2: case 3: case 4: case 5: case 22:  return "תוכלו ליהנות מהפריט גם במיקמק. היכנסו ל- solmevik.co.il";
                case 6: case 7: case 16: case 23: case 24: case 25: case 26: return string.Empty;
                case 8: case 9: return "פתיחת נסיעות ללא הגבלה עד מחר!";
                case 10: case 11: case 12: case 13: case 14: case 15: return "הכנסו ל- solmevik.co.il\n כדי ליהנות מהמנוי";
                case 17: case 18: case 19: case 20: return "הכנסו ל- solmevik.co.il\n כדי ליהנות מהפרס";
                case 21: return "תוכלו להפעיל את התנועה במהלך המשחק";
                default: return null;
            }
        }
        
        /// <summary>
        /// Only the listed item ids have text. Any other id, including the 0 used for a missing
        /// item, gives null.
        /// </summary>
        private string GetItemDescription(int itemId) {
            switch (itemId) {
                // mask
                case 19266: return "משקפי סליים ירוקות";
                case 19267: return "משקפי סליים כחולות";
                case 19268: return "משקפי סליים צבעוני";
                // hair 
                case 14266: return "שיער קוצים אורבני";
                case 14267: return "שיער רייבן עתידני";
                case 14269: return "שיער צונאמי";
                case 14270: return "שיער יער ירוק";
                case 14271: return "שיער יער קסום";
                // head
                case 22080: return "מסיכת חתול מטאלי";
                case 22081: return "מסיכת נינג'ה";
                case 22082: return "מסיכת כישוף";
                case 22083: return "קסדת חלל סגולה";
                case 22084: return "קסדה משוריינת";
                case 22085: return "קסדת חלל כתומה";
                case 22086: return "כובע מלאכים";
                case 22087: return "ראש קרטון";
                case 22088: return "מצנפת לילה טוב";
                case 22089: return "כובע יאנקיז";
                case 22090: return "קסדת טייסים";
                case 22091: return "כובע דינו כתום";
                case 22092: return "כובע דינו ירוק";
                case 22093: return "כובע דרקון כחול";
                // eyes
                case 17090: return "לוק אדום לוהט";
                case 17091: return "לוק עתידני";
                case 17092: return "הלוק הרומנטי";
                case 17093: return "לוק בוקר טוב";
                // emotions
                case 38001: return "אמוטיקון שובב";
                case 38002: return "אמוטיקון בוכה";
                case 38003: return "אמוטיקון מלכותי";
                case 38004: return "אמוטיקון נוחר";
                case 38005: return "אמוטיקון מופתע";
                case 38006: return "אמוטיקון מבולבל";
                case 38007: return "אמוטיקון ווהוו";
                case 38008: return "אמוטיקון קורץ";
                case 38009: return "אמוטיקון נדהם";
                case 38010: return "אמוטיקון ים של דמעות";
                case 38011: return "אמוטיקון LOL";
                case 38012: return "אמוטיקון רותח מכעס";
                // gestures 
                case 38501: return "תנועת עידוד";
                case 38502: return "תנועת 3 קפיצות";
                case 38503: return "תנועת קפיצה";
                case 38504: return "תנועת צחוק";
                case 38505: return "תנועת מדליק";
                case 38506: return "תנועת סלטה";
                //colors
                case 238: return "צבע פוקסיה";
                case 239: return "צבע סגול כהה";
                case 240: return "צבע ירוק בהיר";
                case 241: return "צבע כחול לילה";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Slot 26 is rare whatever its item. Otherwise only the seven listed item ids are rare,
        /// checked without regard to slot.
        /// </summary>
        private bool IsRareItem(int slotId, int itemId) {
            if (slotId == 26) 
                return true;
            
            if (itemId == -1)
                return false;

            switch (itemId) {
                case 14271: 
                case 22086: 
                case 22087:
                case 22091:
                case 38003:
                case 38009: 
                case 38502:
                    return true;
                default:
                    return false;
            }
        }
    }
}
