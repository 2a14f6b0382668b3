/*
 * Holds a private animation name and a float time.
 */
using Assets.Code.Auxiliary;
using UnityEngine;

namespace Assets.Code.UI.Highscores
{
    public class Avatar_Animation
    {
        private string _animationName;
        private float _time;
    }
}
