// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the result interfaces handed to FacebookDelegate
// callbacks (IResult, ILoginResult, IGraphResult, IAppRequestResult, IShareResult) and the one result class
// that the FB stand-in answers with.
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult
    {
        // The error message, or null when the call succeeded or was cancelled.
        string Error { get; }

        // The response text as received (JSON), or null when there was none.
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult
    {
        // The picture a Graph picture query returned, or null.
        Texture2D Texture { get; }
    }

    public interface IAppRequestResult : IResult { }

    public interface IShareResult : IResult { }

    sealed class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
    {
        public Result(string error, string rawResult)
        {
            Error = error;
            RawResult = rawResult;
        }

        public string Error { get; private set; }

        public string RawResult { get; private set; }

        public Texture2D Texture { get { return null; } }

        public override string ToString()
        {
            return "Error: " + Error.ToStringNullOk() + ", RawResult: " + RawResult.ToStringNullOk();
        }
    }
}
