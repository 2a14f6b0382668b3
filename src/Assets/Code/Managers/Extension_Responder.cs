/*
 * Fans out server extension responses to subscribed handlers. While enabled, it hooks Comm's
 * response event and reads the "_cmd" field of each response. For every subscriber whose
 * ResponseHandlers map contains that command, it queues the mapped action on Executor with the
 * full JsonData as its parameter, so the handlers run later on the main thread.
 */
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.Network;
using LitJson;
using UnityEngine;

namespace Assets.Code.Managers
{
    [DisallowMultipleComponent]
    public class Extension_Responder : Mono_Singleton<Extension_Responder>
    {
        /// <summary>
        /// Matching actions are queued in the order their handlers subscribed.
        /// </summary>
        private List<IResponse_Handler> _responseHandlers = new List<IResponse_Handler>();

        private void OnEnable()
        {
            Comm.Get.OnExtensionResponseEvent += OnExtensionResponse;
        }

        private void OnDisable()
        {
            Comm.Get.OnExtensionResponseEvent -= OnExtensionResponse;
        }

        private void OnExtensionResponse(JsonData dataobject)
        {
            var commandName = dataobject["_cmd"].ToString();

            foreach (var handler in _responseHandlers)
            {
                // Several handlers may map the same command; each match is queued as its own
                // Executor entry.
                if (handler.ResponseHandlers.TryGetValue(commandName, out var subscriberCommand))
                {
                    Executor.QueueExecution(subscriberCommand, dataobject);
                }
            }
        }

        public void Subscribe(IResponse_Handler handler)
        {
            // A handler already in the list is not added again, so one response queues each
            // subscriber's action at most once.
            if (!_responseHandlers.Contains(handler))
            {
                _responseHandlers.Add(handler);
            }
        }

        public void Unsubscribe(IResponse_Handler handler)
        {
            _responseHandlers.Remove(handler);
        }
    }
}
