using System.Collections;

namespace Assets.Code.Auxiliary
{
    /// <summary>
    /// Numeric values are fixed; keep them if the values are serialized or sent.
    /// </summary>
    public enum ChatType
    {
        Game = 0,
        Lobby = 1,
        GameShow = 2,
    }

    public enum Connection_Source
    {
        Production = 0,
        Development = 1,
        Selmeto = 2,
    }

    public enum Error_Type
    {
        Low_Memory = 0,
        Exception = 1,
        Initiated = 2,
    }

    /// <summary>
    /// The store a purchase goes through: the mobile stores, the iOS store, the PC build's web
    /// store, or a trial build's.
    /// </summary>
    public enum Store_Type
    {
        Mobile = 0,
        IOS = 1,
        PC = 2,
        Trial = 3,
    }

    public enum Exception_Severity_Level
    {
        Low = 0,
        High = 1,
        Severe = 2,
    }

    internal interface IResponse_Timeout
    {
        /// <summary>
        /// The argument is a duration in seconds.
        /// </summary>
        IEnumerator ResponseTimeout(int seconds);
    }
}
