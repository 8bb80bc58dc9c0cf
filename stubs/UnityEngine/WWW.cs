// Stand-in of the Unity engine for headless runs: UnityEngine.WWW. It reads file:// URLs and
// http:// URLs of this machine (other hosts answer an error; nothing leaves the machine). The
// transfer is made at once; the request then reports done after a few simulated frames (two,
// plus one per 64 KB), so callers see progress. It is an IEnumerator that a coroutine polls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public partial class WWW : IEnumerator
	{
		static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly string m_Url;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		readonly int m_StartFrame;
		int m_DoneFrame;
		AssetBundle m_AssetBundle;

		public WWW(string url)
		{
			m_Url = url;
			m_StartFrame = Time.frameCount;
			Fetch();
			Finish();
		}

		WWW(string url, string cacheVersion)
		{
			m_Url = url;
			m_StartFrame = Time.frameCount;
			string cached = Caching.PathFor(url, cacheVersion);
			if (File.Exists(cached))
			{
				m_Bytes = File.ReadAllBytes(cached);
				m_Headers["STATUS"] = "HTTP/1.1 200 OK";
			}
			else
			{
				Fetch();
				if (m_Error == null)
				{
					Directory.CreateDirectory(Caching.Folder);
					File.WriteAllBytes(cached, m_Bytes);
				}
			}
			Finish();
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, version.ToString());
		}

		/// <summary>
		/// The crc argument is ignored in this stub, unlike Unity, which checks a nonzero crc
		/// against the downloaded bundle.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc)
		{
			return new WWW(url, hash.ToString());
		}

		void Finish()
		{
			m_DoneFrame = m_StartFrame + 2 + m_Bytes.Length / 65536;
			if (m_Error != null) Debug.Log("WWW " + m_Url + ": " + m_Error);
		}

		void Fetch()
		{
			try
			{
				Uri uri;
				if (m_Url != null && Uri.TryCreate(m_Url, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
					FetchHttp(uri);
				else
					FetchFile();
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
		}

		void FetchFile()
		{
			string path = m_Url ?? "";
			if (path.StartsWith("file://")) path = Uri.UnescapeDataString(path.Substring("file://".Length));
			if (File.Exists(path))
			{
				m_Bytes = File.ReadAllBytes(path);
				m_Headers["STATUS"] = "HTTP/1.1 200 OK";
			}
			else
			{
				m_Error = "Couldn't open file " + path;
				m_Headers["STATUS"] = "HTTP/1.1 404 Not Found";
			}
		}

		void FetchHttp(Uri uri)
		{
			if (!uri.IsLoopback)
			{
				m_Error = "Cannot resolve destination host";
				return;
			}
			using (HttpResponseMessage response = s_Http.GetAsync(uri).GetAwaiter().GetResult())
			{
				m_Bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				int code = (int)response.StatusCode;
				m_Headers["STATUS"] = "HTTP/" + response.Version + " " + code + " " + response.ReasonPhrase;
				// Only the response's own headers are copied, so content headers such as the
				// content type are missing here, unlike Unity, which reports them too.
				foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
					m_Headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				if (!response.IsSuccessStatusCode) m_Error = code + " " + response.ReasonPhrase;
			}
		}

		public string url
		{
			get { return m_Url; }
		}

		public bool isDone
		{
			get { return Time.frameCount >= m_DoneFrame; }
		}

		public float progress
		{
			get
			{
				if (isDone) return 1f;
				return (float)(Time.frameCount - m_StartFrame) / (m_DoneFrame - m_StartFrame);
			}
		}

		public string error
		{
			get { return isDone ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? m_Bytes : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return isDone ? m_Headers : new Dictionary<string, string>(); }
		}

		// The bundle named after the last part of the URL.
		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || m_Error != null) return null;
				if (m_AssetBundle == null)
				{
					string path = m_Url;
					int q = path.IndexOfAny(new char[] { '?', '#' });
					if (q >= 0) path = path.Substring(0, q);
					m_AssetBundle = new AssetBundle(path.Substring(path.LastIndexOf('/') + 1), m_Bytes);
				}
				return m_AssetBundle;
			}
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		bool IEnumerator.MoveNext()
		{
			return !isDone;
		}

		void IEnumerator.Reset()
		{
		}

		object IEnumerator.Current
		{
			get { return null; }
		}
	}
}
