// Stand-in for the Facebook Unity SDK's result types (Facebook.Unity: IResult, ILoginResult, IGraphResult,
// IAppRequestResult, IShareResult): the answer of a call as its raw JSON text, the same parsed into a dictionary
// (Facebook.MiniJSON.Json), the error message or null, and whether the user cancelled.
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	public interface IAppRequestResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
	}

	internal class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
	{
		public string Error { get; private set; }
		public bool Cancelled { get; private set; }
		public string RawResult { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public AccessToken AccessToken { get; private set; }
		public Texture2D Texture { get; private set; }

		Result(string raw)
		{
			RawResult = raw;
			ResultDictionary = Json.Deserialize(raw) as Dictionary<string, object> ?? new Dictionary<string, object>();
		}

		internal static Result Success(string raw, AccessToken token = null, Texture2D texture = null)
		{
			return new Result(raw) { AccessToken = token, Texture = texture };
		}

		internal static Result Cancel()
		{
			return new Result("{\"cancelled\":true}") { Cancelled = true };
		}

		internal static Result Failure(string message)
		{
			var raw = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object>
			{
				{ "error", new Dictionary<string, object> { { "message", message }, { "type", "GraphMethodException" }, { "code", 100 } } }
			});
			return new Result(raw) { Error = message };
		}
	}
}
