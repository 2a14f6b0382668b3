/*
 * Drains this Image's fill amount over a set number of seconds once StartAnimation is turned on.
 * It recolors the timer label the first time the fill drops below half.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Assets.Code.Auxiliary;
using Assets.Code.Games.Trivia;
using Assets.Code.Managers;
using DG.Tweening;


public class CountdownBar : MonoBehaviour
{
    Image image;

    private float _waitTime = 31;
    
    [SerializeField] private Color _passedMiddleColor;
    bool _startAnimation = false;
    bool _movedPastMiddle;
    
    [SerializeField] private TextMeshProUGUI _counterTimer;

    public float WaitTime { set => _waitTime = value; }
    public bool StartAnimation { get => _startAnimation; set => _startAnimation = value; }

    void Start()
    {
        image = GetComponent<Image>();
    }

    void Update()
    {
        
        if (_startAnimation)
        {
            // Each frame subtracts deltaTime divided by _waitTime, so a full bar empties in
            // _waitTime seconds; with the default 31, a full bar reaches 0.5 after about 15.5
            // seconds.
            image.fillAmount -= 1.0f / _waitTime * Time.deltaTime;
            if (image.fillAmount < 0.5f && !_movedPastMiddle)
            {
                _movedPastMiddle = true;
                _counterTimer.color = _passedMiddleColor;
                
            }
        }
    }
}
