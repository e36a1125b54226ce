using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TorriRen.Core.Adapters;

namespace TorriRen.Tests
{
	/// <summary>
	/// The HTTP handler core gets through INativeHttpAdapter: canned JSON per request path, 404 for
	/// any other path; every request is recorded with its body.
	/// </summary>
	public class FakeHttp : HttpMessageHandler, INativeHttpAdapter
	{
		readonly Dictionary<string, string> _answers = new Dictionary<string, string>();

		public List<(Uri Uri, string Body)> Requests { get; } = new List<(Uri, string)>();

		public string this[string path] { set => _answers[path] = value; }

		public HttpMessageHandler HttpMessageHandler => this;
		public TimeSpan ServerTimeout => TimeSpan.FromSeconds(5);
		public TimeSpan MaximumExecutionTime => TimeSpan.FromSeconds(5);

		/// <summary>
		/// The JSON carried in the "json" query parameter of the last request to path.
		/// </summary>
		public JObject JsonQuery(string path)
		{
			var query = Requests.Last(r => r.Uri.AbsolutePath == path).Uri.Query;
			return JObject.Parse(Uri.UnescapeDataString(query.Split("json=")[1].Split('&')[0]));
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
			lock (Requests)
				Requests.Add((request.RequestUri, body));
			return _answers.TryGetValue(request.RequestUri.AbsolutePath, out var json)
				? new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json) }
				: new HttpResponseMessage(HttpStatusCode.NotFound);
		}
	}
}
