using System;
using System.Collections.Generic;

namespace Assets.Code.Managers
{
    /// <summary>
    /// A script that takes server extension responses: Extension_Responder calls the handler that
    /// ResponseHandlers maps to the response's "_cmd".
    /// </summary>
    public interface IResponse_Handler
    {
        Dictionary<string, Action<object>> ResponseHandlers { get; set; }

        void InitializeHandlers();

        void SubscribeToResponses();

        void UnsubscribeFromResponses();
    }
}
