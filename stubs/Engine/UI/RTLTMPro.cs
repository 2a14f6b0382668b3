// Stand-in for RTLTMPro: a right-to-left TextMesh Pro text. Its text is kept as it was set (no
// letters are reshaped or reversed), so what the game wrote is what a reader sees.
using TMPro;

namespace RTLTMPro
{
    public class RTLTextMeshPro : TextMeshProUGUI
    {
        public bool ForceFix { get; set; }
        public void ChangeForceFix(bool forceFix) => ForceFix = forceFix;
    }
}
