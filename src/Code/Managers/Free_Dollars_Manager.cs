/*
 * Counts down a server-driven timer for free dollars. While enabled, the object is registered with
 * Extension_Responder for "timer" responses. SetTimer turns each response into a countdown from
 * "start" or "left" (whole seconds, sent as a string) or into a payout from "end", which raises
 * OnDollarsRecievedEvent and shows Mikcash_Timer_Ended_Prompt. Update counts down each frame and
 * raises OnSecondPassedEvent with an MM:SS string whenever the whole second changes, and
 * OnApplicationFocus resynchronises the countdown from the wall clock. After a scene load, a
 * Started countdown in scene "l" brings up Out_Of_Mikcash_Prompt one second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.UI.Prompts;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Code.Managers
{
    public class Free_Dollars_Manager : MonoBehaviour, IResponse_Handler
    {
        public delegate void DollarsRecieved(int dollars);
	    public DollarsRecieved OnDollarsRecievedEvent;
	    public delegate void SecondPassed(string time);
	    public SecondPassed OnSecondPassedEvent;
        public delegate void TimerStarted();
        public TimerStarted OnTimerStartedEvent;

        private Dictionary<string, Action<object>> _responseHandlers;

        private Dollars_Timer_State _state;
        public Dollars_Timer_State State => _state;

        /// <summary>
        /// _timeLeft is the fractional countdown in seconds. _timeLeftWhole is the last whole
        /// second reported, and comparing against it each frame makes OnSecondPassedEvent fire once
        /// per change rather than on every frame.
        /// </summary>
        private float _timeLeft;
        private int _timeLeftWhole;

        /// <summary>
        /// These hold the countdown length from the last "start" or "left" response and the
        /// wall-clock moment it arrived. OnApplicationFocus rebuilds the remaining time from them.
        /// </summary>
        private DateTime _timeStartDateTime;
        private int _timeToReduce;

        public Dictionary<string, Action<object>> ResponseHandlers
        {
            get => _responseHandlers;
            set => _responseHandlers = value;
        }

        public void OnEnable()
        {
            InitializeHandlers();

            SubscribeToResponses();
        }

        public void OnDisable()
        {
            UnsubscribeFromResponses();
        }
        public void SubscribeToResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Unsubscribe(this);
        }

        private void OnApplicationFocus(bool isGameFocus)
        {
            if (isGameFocus)
            {
                // Example: a 300-second countdown regained 120.7 seconds after it arrived gives
                // 300 - 120 = 180, because the elapsed time is truncated to an int. The state is
                // not touched here; a negative result is clamped by the next Update while the
                // timer is active.
                _timeLeft = _timeToReduce - (int)(DateTime.Now - _timeStartDateTime).TotalSeconds;
            }
        }

        public void InitializeHandlers()
        {
            ResponseHandlers = new Dictionary<string, Action<object>>()
            {
                { "timer", SetTimer}
            };
        }

        private void SetTimer(object jsonDataObject)
        {
            JsonData jsonData = jsonDataObject as JsonData;
            if (jsonData == null)
            {
                Debug.LogError(" >> Free_Dollars_Manager >>  SetTimer >> Wrong parameter type!");
                return;
            }

            // Keys are checked in the order start, left, end, and only the first one present is
            // applied. "start" and "left" set the same fields and differ only in state; only
            // Started triggers the prompt in OnLevelWasLoaded. int.Parse throws on a non-numeric
            // string.
            if (jsonData["start"] != null)
            {
                _state = Dollars_Timer_State.Started;
                _timeLeft = int.Parse((string)jsonData["start"]);
                _timeLeftWhole = int.Parse((string)jsonData["start"]);
                _timeToReduce = int.Parse((string)jsonData["start"]);
                _timeStartDateTime = DateTime.Now;
                OnTimerStartedEvent?.Invoke();
            }
            else if (jsonData["left"] != null)
            {
                _state = Dollars_Timer_State.Left;
                _timeLeft = int.Parse((string)jsonData["left"]);
                _timeLeftWhole = int.Parse((string)jsonData["left"]);
                _timeToReduce = int.Parse((string)jsonData["left"]);
                _timeStartDateTime = DateTime.Now;
                OnTimerStartedEvent?.Invoke();
            }
            else if (jsonData["end"] != null)
            {
                _state = Dollars_Timer_State.Inactive;
                OnDollarsRecievedEvent?.Invoke(int.Parse((string)jsonData["end"]));
                _timeLeftWhole = 0;
                _timeLeft = 0;
                Mono_Singleton<UI_Manager>.Instance.GetPrompt<Mikcash_Timer_Ended_Prompt>(n =>
                {
                    n.Show();
                });
            }
        }

        /// <summary>
        /// Unity calls this after a scene loads. The prompt appears only while the state is Started
        /// and the active scene is named "l".
        /// </summary>
        private void OnLevelWasLoaded(int level)
        {
            if (_state == Dollars_Timer_State.Started)
            {
                if (SceneManager.GetActiveScene().name.Equals("l"))
                {
                    StartCoroutine(DelayStartedPrompt());
                }
            }
        }

        private IEnumerator DelayStartedPrompt()
        {
            yield return new WaitForSeconds(1f);
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Out_Of_Mikcash_Prompt>(n =>
            {
                n.Show();
            });
        }

        private void Update()
        {
            if (_state == Dollars_Timer_State.Inactive)
                return;

            // Example: with _timeLeft 10.0 and _timeLeftWhole 10, a 0.016-second frame leaves
            // 9.984, which truncates to 9 and fires "00:09". "00:00" fires once the value drops
            // below 1. Going below zero then clamps it to 0 and sets Inactive, which stops further
            // counting.
            _timeLeft -= Time.deltaTime;
            if (_timeLeft < 0)
            {
                _timeLeft = 0;
                _state = Dollars_Timer_State.Inactive;
            }
            if (_timeLeftWhole != (int)_timeLeft)
            {
                _timeLeftWhole = (int)_timeLeft;
                OnSecondPassedEvent?.Invoke(CalculateTime(_timeLeftWhole));
            }
        }

        /// <summary>
        /// Splits off days, hours and minutes by repeated subtraction, but returns only minutes and
        /// seconds, each padded to two digits. Example: 3725 gives 1 hour, 2 minutes and 5 seconds,
        /// returned as "02:05".
        /// </summary>
        public string CalculateTime(int sec)
        {
            var IHours = 0;
            var IDay = 0;
            var IMinutes = 0;

            while (sec >= 24 * 60 * 60)
            {
                IDay++;
                sec -= 24 * 60 * 60;
            }

            while (sec >= 60 * 60)
            {
                IHours++;
                sec -= 60 * 60;
            }

            while (sec >= 60)
            {
                IMinutes++;
                sec -= 60;
            }

            var MinuteString = (IMinutes > 9 ? IMinutes.ToString() : "0" + IMinutes.ToString());
            var SecondString = (sec > 9 ? sec.ToString() : "0" + sec.ToString());

            return $"{MinuteString}:{SecondString}";
        }
    }
}
