// Stand-in for the Facebook SDK's result objects: a failed or cancelled call, handed to the caller's delegate.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	internal class FacebookResult : ILoginResult, IGraphResult
	{
		public FacebookResult(string error, bool cancelled)
		{
			Error = error;
			Cancelled = cancelled;
			RawResult = string.Empty;
			ResultDictionary = new Dictionary<string, object>();
		}

		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }
		public AccessToken AccessToken { get { return null; } }
		public IList<object> ResultList { get { return null; } }
		public Texture2D Texture { get { return null; } }
	}
}
