/*
 * Offers three ways to judge connectivity. A synchronous check reads Unity's reachability flag. A
 * coroutine waits two seconds on a ping to a fixed address, and another coroutine requests a web
 * address; both coroutines report their result through a callback instead of returning it.
 * Reachability only says a network route exists, while the ping and the request need a remote host
 * to answer.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Code.Auxiliary
{
    public class Internet_Connectivity : MonoBehaviour
    {
        #region Reachability version 2
        
        public bool CheckInternetAvailability()
        {
            bool isConnected = false;
            
            NetworkReachability networkReachability = Application.internetReachability;
            // NotReachable maps to false and both reachable kinds map to true; any other value
            // keeps the false default.
            switch (networkReachability)
            {
                case NetworkReachability.NotReachable:
                    isConnected = false;
                    break;
                
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    isConnected = true;
                    break;
                
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    isConnected = true;
                    break;
            }

            return isConnected;
        }
        
        IEnumerator CheckPing(Action<bool> action)
        {
            Ping ping = new Ping("216.58.198.174");//google's ip address
            yield return new WaitForSeconds(2); //needed to get a suitable ping response
            // isDone is read only once after the fixed wait, so a reply slower than two seconds
            // reports false.
            action(ping.isDone);
        }
        
        #endregion
        
        #region Reachability version 3
        
        IEnumerator CheckInternetConnection(Action<bool> action)
        {
            WWW www = new WWW("http://static.solmevik.example");
            // Yielding the request suspends the coroutine until it finishes; a non-null error
            // reports false, otherwise true.
            yield return www;
            if (www.error != null)
            {
                Debug.LogError("no internet connection");
                action(false);
            }
            else
            {
                Debug.LogError("internet is connected!");
                action(true);
            }
        }

        #endregion
    }
}
