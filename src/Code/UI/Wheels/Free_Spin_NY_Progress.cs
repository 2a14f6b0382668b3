/*
 * While enabled, listens through the Extension_Responder singleton for "fspin" responses, storing
 * the progress value they carry and adding one spin to the player. A received flag survives scene
 * loads until a scene named "l" loads; at that point a spin wheel prompt opens after a one second
 * delay.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.UI.Prompts;


namespace Code.UI.Wheels
{
    public class Free_Spin_NY_Progress : MonoBehaviour, IResponse_Handler
    {
        private Dictionary<string, Action<object>> _responseHandlers;
        public Dictionary<string, Action<object>> ResponseHandlers { get => _responseHandlers; set => _responseHandlers = value; }

        private bool _receievedFreeSpin;

        public void OnEnable()
        {
            // Handlers are built before subscribing, so the dictionary is filled by the time this
            // object is registered.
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
        public void InitializeHandlers()
        {
            _responseHandlers = new Dictionary<string, Action<object>>
            {
                { "fspin", FreeSpinReceived }
            };
        }
        private void FreeSpinReceived(object jsonDataObject)
        {
            JsonData jsonData = jsonDataObject as JsonData;
            if(jsonData == null) 
            {
                Debug.LogError(" >> Free_Spin_NY_Progress >>  FreeSpinReceived >> Wrong parameter type!");
                return; 
            }
            // The "s" value replaces the stored progress, and the spin count rises by one whether
            // or not that value is present.
            if(jsonData["s"]!=null) { Globals.Player._myself._wheelSpinProgress = (int)jsonData["s"]; }
            Globals.Player._myself._spins++;
            _receievedFreeSpin = true;
        }
        private void OnLevelWasLoaded(int level)
        {
            if(_receievedFreeSpin)
            {
                // Loads of other scenes keep the flag set, so the prompt waits for the next load
                // of "l".
                if (SceneManager.GetActiveScene().name.Equals("l"))
                {
                    StartCoroutine(DelayFreeSpinPrompt());
                    _receievedFreeSpin = false;
                }
            }
        }
        private IEnumerator DelayFreeSpinPrompt()
        {
            yield return new WaitForSeconds(1);
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Spin_Wheel_Prompt>(n => { n.SetupSpinReached(null); });
        }
    }
}
