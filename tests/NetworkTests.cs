using System;
using System.IO;
using Newtonsoft.Json;
using TALDAREN;
using GameServer.Protocol;
using TALDAREN.Network;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class NetworkTests : IDisposable
	{
		public NetworkTests()
		{
			Engine.Reset();
			Application.SetDataRoot(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-network"));
			Program.StartScene("Test", GameServerStandIn.Start(Application.dataPath));
		}

		public void Dispose()
		{
			GameServerStandIn.responseKey = string.Empty;
			GameServerStandIn.Stop();
		}

		static bool WaitFor(Func<bool> done)
		{
			for (int i = 0; i < 1000 && !done(); i++)
			{
				Engine.Step(0.02f);
				System.Threading.Thread.Sleep(5);
			}
			return done();
		}

		AppVersion.Response CallAppVersion(out AsyncRequestError error)
		{
			AppVersion.Response answer = null;
			AsyncRequestError? result = null;
			GameServerConnectionService.instance.AppVersion(new AppVersion.Request(), (response, err) =>
			{
				answer = response;
				result = err;
			});
			Assert.True(WaitFor(() => result.HasValue));
			error = result.Value;
			return answer;
		}

		[Fact]
		public void ServerCallHandsBackTheResponseBody()
		{
			AsyncRequestError error;
			AppVersion.Response response = CallAppVersion(out error);

			Assert.Equal(AsyncRequestError.Success, error);
			Assert.Equal("6.3.0", response.latest.app_ver);
			Assert.Equal(GameServerStandIn.BaseUrl + "/", response.asset_base_url);
		}

		[Fact]
		public void ServerErrorIdReachesTheCallerWithItsMessage()
		{
			GameServerStandIn.SetError("/app_versions/info", (int)ApiErrorCode.ERROR_DATA_NOT_FOUND, "no such data");

			AsyncRequestError error;
			CallAppVersion(out error);

			Assert.Equal(AsyncRequestError.ServerError + (int)ApiErrorCode.ERROR_DATA_NOT_FOUND, error);
			Assert.Equal("no such data", NetworkConnector.instance.currentErrorMessage);
		}

		[Fact]
		public void ResponseWithAWrongSignatureIsTakenForTampering()
		{
			GameServerStandIn.responseKey = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("another key"));
			bool answered = false;
			GameServerConnectionService.instance.AppVersion(new AppVersion.Request(), (response, err) => answered = true);

			Assert.True(WaitFor(() => Engine.quitRequested));
			Assert.False(answered);
		}

		[Fact]
		public void LoginProcessCreatesTheUserAndKeepsItsLoginIdAndToken()
		{
			UserSetting.userID = string.Empty;
			UserSetting.authenticityToken = string.Empty;
			new GameObject("GameInfoBrisanix").AddComponent<GameInfoBrisanix>();
			new GameObject("WorkerMasterData").AddComponent<Worker.WorkerMasterData>().Setup(
				JsonConvert.DeserializeObject<MasterDataResponse>(File.ReadAllText(Path.Combine(Application.dataPath, "masterdata.json"))));
			Assert.NotNull(BrisanixServiceManager.instance);
			Engine.Step(0.02f);
			new GameObject("runner").AddComponent<CoroutineRunner>().StartCoroutine(
				UserLoginProcess.instance.Exec(null, "player", 0, 0, 0, 0, 0, BrisanixJobType.Figter, 0, null));

			Assert.True(WaitFor(() => UserSetting.isLogin()));
			Assert.Equal("standin-user-1", UserSetting.userID);
			Assert.Equal("standin-token-1", UserSetting.authenticityToken);
			Assert.Equal(1u, UserSetting.loginID);
		}
	}
}
