using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// LanritecApi sends an API request through WWW to the server and hands the API class's own parsing the answer.
public class LanritecApiTests : IDisposable
{
	readonly HttpListener _listener = new HttpListener();
	string _regist = "{\"data_list\":{\"error_code\":\"0\"}}";
	string _registBody;

	public LanritecApiTests()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		_listener.Start();
		Task.Run(Serve);
		Engine.Reset();
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
		InterfaceNetwork.ApiSvrAddr = "http://127.0.0.1:" + port + "/";
		LanritecApi.Tid = "";
		Program.Start();
	}

	async Task Serve()
	{
		while (_listener.IsListening)
		{
			HttpListenerContext c;
			try { c = await _listener.GetContextAsync(); } catch (Exception) { return; }
			string body = new StreamReader(c.Request.InputStream).ReadToEnd();
			string answer = "{\"data_list\":{\"error_code\":\"0\"}}";
			if (c.Request.Url.AbsolutePath == "/user/regist") { _registBody = body; answer = _regist; }
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			c.Response.OutputStream.Write(bytes, 0, bytes.Length);
			c.Response.Close();
		}
	}

	LanritecApi.LanritecApiRes Regist(string answer)
	{
		_regist = answer;
		IEnumerator cr = Api_02001_UserRegist.CrApiComm("Hero", Define.eRegion.Hokkaido);
		GameManager.Instance.StartCoroutine(cr);
		Assert.True(Engine.RunUntil(() => cr.Current is LanritecApi.LanritecApiRes, 600));
		return (LanritecApi.LanritecApiRes)cr.Current;
	}

	[Fact]
	public void UserRegistKeepsTheNewTidAndHandsBackAHandledErrorCode()
	{
		LanritecApi.LanritecApiRes res = Regist("{\"data_list\":{\"error_code\":\"0\",\"tid\":\"tid-7\"}}");
		Assert.Equal(0, res.ErrorCode);
		Assert.Equal(0, res.HandlingCode);
		Assert.Equal("tid-7", LanritecApi.Tid);
		Assert.Equal("name=Hero&region=" + (int)Define.eRegion.Hokkaido, _registBody);

		res = Regist("{\"data_list\":{\"error_code\":\"2001001\"}}");
		Assert.Equal(0, res.ErrorCode);
		Assert.Equal(2001001, res.HandlingCode);
		Assert.Equal("tid-7", LanritecApi.Tid);
	}

	public void Dispose()
	{
		_listener.Stop();
		Engine.Reset();
	}
}
