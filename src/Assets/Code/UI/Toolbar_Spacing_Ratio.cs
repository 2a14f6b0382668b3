/*
 * Widens the toolbar on screens longer than 16:9. Once, in Awake, it sets the outer padding and
 * the spacing of the left and right layout groups to one configured size; either group may be
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class Toolbar_Spacing_Ratio : MonoBehaviour
    {
        [SerializeField]
        private HorizontalLayoutGroup _rightLayoutGroup;
        [SerializeField]
        private HorizontalLayoutGroup _leftLayoutGroup;
        [SerializeField]
        private int _bigSpaceSize;

        private float SIXTEEN_NINE = 1.7777778f; 

        public void Awake()
        {
            float myRatio;

            // Divides the long side by the short side, so portrait and landscape give the same
            // ratio. A 2340x1080 screen yields about 2.17, which exceeds 16:9, while a 4:3 screen
            // (1.33) keeps the layout's own values.
            if (Screen.height > Screen.width)
            {
                myRatio = (float)Screen.height / (float)Screen.width;
            }
            else
            {
                myRatio = (float)Screen.width / (float)Screen.height;
            }

            if (_leftLayoutGroup != null && myRatio > SIXTEEN_NINE)
            {
                _leftLayoutGroup.padding.left = _bigSpaceSize;
            }
            if (_rightLayoutGroup != null && myRatio > SIXTEEN_NINE)
            {
                _rightLayoutGroup.padding.right = _bigSpaceSize;
            }
            if (myRatio > SIXTEEN_NINE)
            {
                if (_leftLayoutGroup != null)
                {
                    _leftLayoutGroup.spacing = _bigSpaceSize;
                }
                if (_rightLayoutGroup != null)
                {
                    _rightLayoutGroup.spacing = _bigSpaceSize;
                }
            }
        }
    }
}
