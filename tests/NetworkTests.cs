/*
 * Tests the client's server requests against GameServerStandIn: replies, error codes, signature
 * checks and login, plus the guild, message box and ranking pages that read server data. Each test
 * gets a fresh engine and server from the constructor, and Dispose clears the response key before
 * stopping the server. Requests report back through callbacks, and WaitFor steps the engine until
 * the callback has run or a flag has changed. The page tests reuse LogicTests.LoadBase to get a
 * loaded player and build only the layout each page looks up. They reach private fields and
 * coroutines by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
			// Runs before each test, like the LogicTests setup but with its own temp folder and
			// scene, and without touching the clock.
			Engine.Reset();
			Application.SetDataRoot(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-network"));
			Program.StartScene("Test", GameServerStandIn.Start(Application.dataPath));
		}

		public void Dispose()
		{
			// The wrong-signature test changes this key; clearing it here keeps that key out of
			// later tests.
			GameServerStandIn.responseKey = string.Empty;
			GameServerStandIn.Stop();
		}

		/// <summary>
		/// Steps the engine by 0.02 s and sleeps 5 ms until done holds, at most 1000 times (about
		/// 20 s of game time); the final check tells the caller whether it ever held.
		/// </summary>
		static bool WaitFor(Func<bool> done)
		{
			for (int i = 0; i < 1000 && !done(); i++)
			{
				Engine.Step(0.02f);
				System.Threading.Thread.Sleep(5);
			}
			return done();
		}

		/// <summary>
		/// result stays null until the callback runs, which lets the wait tell "no answer yet"
		/// apart from any error value, Success included.
		/// </summary>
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
			// The asset URL is the server's base URL with a trailing slash.
			Assert.Equal("6.3.0", response.latest.app_ver);
			Assert.Equal(GameServerStandIn.BaseUrl + "/", response.asset_base_url);
		}

		[Fact]
		public void ServerErrorIdReachesTheCallerWithItsMessage()
		{
			// The caller's error is ServerError plus the API error code, and the server's message
			// is kept on the connector.
			GameServerStandIn.SetError("/app_versions/info", (int)ApiErrorCode.ERROR_DATA_NOT_FOUND, "no such data");

			AsyncRequestError error;
			CallAppVersion(out error);

			Assert.Equal(AsyncRequestError.ServerError + (int)ApiErrorCode.ERROR_DATA_NOT_FOUND, error);
			Assert.Equal("no such data", NetworkConnector.instance.currentErrorMessage);
		}

		[Fact]
		public void ResponseWithAWrongSignatureIsTakenForTampering()
		{
			// Replies are now signed with a different key, so the client rejects them: it asks the
			// engine to quit and never calls back.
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
			// The master data is set up from the JSON file instead of being downloaded.
			new GameObject("WorkerMasterData").AddComponent<Worker.WorkerMasterData>().Setup(
				JsonConvert.DeserializeObject<MasterDataResponse>(File.ReadAllText(Path.Combine(Application.dataPath, "masterdata.json"))));
			Assert.NotNull(BrisanixServiceManager.instance);
			Engine.Step(0.02f);
			new GameObject("runner").AddComponent<CoroutineRunner>().StartCoroutine(
				UserLoginProcess.instance.Exec(null, "player", 0, 0, 0, 0, 0, BrisanixJobType.Figter, 0, null));

			// The login creates the server's first user, whose ID, token and login ID 1 are kept.
			Assert.True(WaitFor(() => UserSetting.isLogin()));
			Assert.Equal("standin-user-1", UserSetting.userID);
			Assert.Equal("standin-token-1", UserSetting.authenticityToken);
			Assert.Equal(1u, UserSetting.loginID);
		}

		/// <summary>
		/// Like CallAppVersion, but for any request: call receives the callback, and the answer
		/// must come back with Success.
		/// </summary>
		static T Answer<T>(Action<AsyncCallback<T>> call)
		{
			T answer = default(T);
			AsyncRequestError? result = null;
			call((response, err) =>
			{
				answer = response;
				result = err;
			});
			Assert.True(WaitFor(() => result.HasValue));
			Assert.Equal(AsyncRequestError.Success, result.Value);
			return answer;
		}

		/// <summary>
		/// Creates a named child under parent and returns the component of type T added to it.
		/// </summary>
		static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject child = new GameObject(name);
			child.transform.parent = parent.transform;
			return child.AddComponent<T>();
		}

		[Fact]
		public void OpeningTheMessageBoxListsTheServersMessagesAndPresents()
		{
			LogicTests.LoadBase(1000);
			new GameObject("BrisanixGameSystemManager").AddComponent<BrisanixGameSystemManager>();
			// The present container is wired up by hand with the sprite, scroll view, grid, row
			// template and page label it uses.
			GameObject page = new GameObject("MessageBoxPage");
			BrisanixMessageContainerPresentHeader presents = Child<BrisanixMessageContainerPresentHeader>(page, "PresentContainer");
			presents.noItemSprite = Child<UISprite>(presents.gameObject, "NoItemSprite");
			presents.scrollArea = Child<UIScrollView>(presents.gameObject, "ScrollView");
			presents.gridObject = Child<UIGrid>(presents.scrollArea.gameObject, "Grid").gameObject;
			presents.scrollItem = Child<UIDragScrollView>(presents.gameObject, "PresentItem");
			UILabel subject = Child<UILabel>(presents.scrollItem.gameObject, "SubjectLabel");
			presents.scrollItem.gameObject.AddComponent<BrisanixMessageContainerItem>().subjectLabel = subject;
			presents.headerObject = presents.scrollArea.gameObject;
			presents.detailObject = Child<BrisanixMessageContainerPresentDetail>(presents.gameObject, "PresentDetail").gameObject;
			presents.pageInfoContainer = Child<BrisanixMessageContainerPageItemContainer>(presents.gameObject, "PageInfo");
			presents.pageInfoContainer.pageLabel = Child<UILabel>(presents.pageInfoContainer.gameObject, "PageLabel");
			page.AddComponent<BrisanixMessageBox_Container>();

			BrisanixMessageBoxPageController.instance.Open();

			Assert.True(WaitFor(() => presents.loaded));
			BrisanixMessageContainerItem[] rows = presents.gridObject.GetComponentsInChildren<BrisanixMessageContainerItem>();
			// The server's two presents appear in order, with their subjects, on a single page.
			Assert.Equal(new[] { "1", "2" }, rows.Select(row => row.id));
			Assert.Equal(new[] { "Welcome gift", "A first weapon" }, rows.Select(row => row.subjectLabel.text));
			Assert.Equal("1/1", presents.pageInfoContainer.pageLabel.text);
		}

		[Fact]
		public void GuildSearchHandsBackTheFoundGuildsAndACreateKeepsTheNewGuildsId()
		{
			GameServerConnectionService server = GameServerConnectionService.instance;
			GuildsSearch.Response found = Answer<GuildsSearch.Response>(done => server.GuildsSearch(new GuildsSearch.Request { name = "Guild" }, done));
			Assert.Equal(new[] { "standin-guild-2", "standin-guild-3" }, found.list.Select(guild => guild.id));

			// After the create, the status shows the new guild with the requesting user first and
			// as Leader, and every member's guild set to it.
			GuildsCreate.Response created = Answer<GuildsCreate.Response>(done => server.GuildsCreate(new GuildsCreate.Request { name = "First Guild", symbol_id = 1, join_type = 1, join_lv = 1 }, done));
			GuildsStatus.Response mine = Answer<GuildsStatus.Response>(done => server.GuildsStatus(new GuildsStatus.Request(), done));

			Assert.Equal(0u, created.error_status);
			Assert.Equal(created.guild_id, mine.guild.id);
			Assert.Equal("standin-user-1", mine.guild.member_list[0].status.user_id);
			Assert.Equal(GuildMemberType.Leader, (GuildMemberType)mine.guild.member_list[0].member_type);
			Assert.All(mine.guild.member_list, member => Assert.Equal(mine.guild.id, member.status.guild.id));
		}

		// The guild page's layout as far as the page looks into it: headers, panels, inputs, the make buttons and the member list.
		static GameObject GuildPage()
		{
			GameObject page = new GameObject("GuildPage");
			foreach (string panel in new[] { "MYGuildHeaderContainer", "GuildInfoHeaderContainer", "GuildSearchContainer", "GuildSummonsContainer", "GuildInfoChangeContainer", "GuildAppListContainer", "MyGuildAppListContainer" })
			{
				new GameObject(panel).transform.parent = page.transform;
			}
			Child<UIButton>(Child<Transform>(page, "GuildHeaderContainer").gameObject, "GuildMakeButton");
			GameObject make = Child<Transform>(page, "GuildMakeContainer").gameObject;
			Child<UIButton>(make, "Guild_MakeButton");
			Child<UIInput>(make, "GuildNameInputObject");
			Child<UIInput>(make, "GuildProfTextObject");
			Child<UIInput>(page, "GuildSearchHeaderContainer");
			Child<UIInput>(page, "GuildInfoChangeObject");
			Child<UIInput>(page, "GuildMassageContainer");
			UIScrollView members = Child<UIScrollView>(Child<Transform>(page, "MyGuildMainContainer").gameObject, "+100_Scroll View_GuildMember");
			Child<UIGrid>(members.gameObject, "Grid");
			// The member button is made as an asset and registered under its prefab path, so
			// loading that path returns it.
			GameObject member = Engine.CreateAsset("GuildMemberButton2");
			member.AddComponent<BoxCollider>();
			Resources.SetPlaceholder("Prefabs/UI/Guild/GuildMemberButton2", member);
			page.AddComponent<Guild_Container>();
			return page;
		}

		[Fact]
		public void AGuildAppliedToIsKeptAmongTheAppliedAndAGuildIsCreatedUnderANameTheChecksPass()
		{
			BrisanixLogicPlayerData player = LogicTests.LoadBase(1000);
			Program.SetArtPlaceholders();
			NGUIBridge.CacheMainPanel();
			new GameObject("BrisanixGameSystemManager").AddComponent<BrisanixGameSystemManager>();
			new GameObject("NGWordManager").AddComponent<NGWordManager>();
			new GameObject("BrisanixSoundManager").AddComponent<BrisanixSoundManager>();
			GameObject page = GuildPage();
			GuildController guild = GuildController.instance;
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			FieldInfo applied = typeof(GuildController).GetField("applyListCache", flags);
			FieldInfo current = typeof(GuildController).GetField("currentGuild", flags);
			string thrown = null;
			// Records the first exception that gets logged, so a UI error that doesn't stop the
			// flow still fails the test.
			Action<string, string, LogType> log = (message, stack, type) => { if (type == LogType.Exception) thrown = thrown ?? message; };
			Engine.logMessageReceived += log;
			try
			{
				// Another guild's page, then OK on its apply: the guild is kept among those applied to and the message shows.
				guild.OpenInfo("standin-guild-3");
				// The guild's info loads asynchronously; currentGuild is set once the guild is
				// shown.
				Assert.True(WaitFor(() => current.GetValue(guild) != null));
				COMMON_GUILD_INFO shown = (COMMON_GUILD_INFO)current.GetValue(guild);
				Program.presses.Clear();
				Program.presses.Enqueue("OKButton");
				guild.StartCoroutine((IEnumerator)typeof(GuildController).GetMethod("WaitApply", flags).Invoke(guild, new object[] { shown }));
				Assert.True(WaitFor(() => { Program.AnswerDialog(); return GameServerStandIn.LastPosted("/guilds/apply") != null; }));
				// The apply's message dialog must appear and then close before the checks run.
				Assert.True(WaitFor(() => DialogManager.instance.isActive));
				Assert.True(WaitFor(() => !DialogManager.instance.isActive));
				Assert.Contains(shown.id, GameServerStandIn.LastPosted("/guilds/apply"));
				Assert.Equal(new[] { shown.id }, ((List<COMMON_GUILD_SUMMARY>)applied.GetValue(guild)).Select(summary => summary.id));

				// A name the checks refuse posts nothing; one they pass is posted, and the mana it costs is paid.
				guild.ClickButton(Utility.FindComponentAll<UIButton>(page, "GuildMakeButton"));
				UIInput name = Utility.FindComponentAll<UIInput>(page, "GuildNameInputObject");
				UIButton make = Utility.FindComponentAll<UIButton>(page, "Guild_MakeButton");
				// The checks refuse "admin": the dialog this raises is answered by the queued OK,
				// and nothing is posted.
				name.value = "admin";
				EventDelegate.Execute(name.onSubmit);
				UICamera.Click(make.gameObject);
				Program.presses.Enqueue("OKButton");
				Assert.True(WaitFor(() => { Program.AnswerDialog(); return Program.presses.Count == 0 && !DialogManager.instance.isActive; }));
				Assert.Null(GameServerStandIn.LastPosted("/guilds/create"));

				name.value = "Knights7";
				EventDelegate.Execute(name.onSubmit);
				UICamera.Click(make.gameObject);
				// The player's guildId is set once the create reply arrives.
				Assert.True(WaitFor(() => !string.IsNullOrEmpty(player.guildId)));
				Assert.Contains("\"name\":\"Knights7\"", GameServerStandIn.LastPosted("/guilds/create"));
				Assert.Equal(0, player.GetResource(ResourceType.Mana));
				Assert.Null(thrown);
			}
			finally
			{
				// The handler is removed even when an assertion fails, so it does not outlive this
				// test.
				Engine.logMessageReceived -= log;
			}
		}

		[Fact]
		public void AnApplyWhenTheAppliedListFailedToLoadStillShowsItsMessage()
		{
			LogicTests.LoadBase(1000);
			Program.SetArtPlaceholders();
			NGUIBridge.CacheMainPanel();
			new GameObject("BrisanixGameSystemManager").AddComponent<BrisanixGameSystemManager>();
			new GameObject("BrisanixSoundManager").AddComponent<BrisanixSoundManager>();
			GuildPage();
			GuildController guild = GuildController.instance;
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			FieldInfo current = typeof(GuildController).GetField("currentGuild", flags);

			// The info page goes on without the applied list; the apply is still accepted and said so.
			GameServerStandIn.SetError("/guilds/apply_list", (int)ApiErrorCode.ERROR_DATA_NOT_FOUND, "no such data");
			guild.OpenInfo("standin-guild-3");
			Assert.True(WaitFor(() => current.GetValue(guild) != null));
			Program.presses.Clear();
			Program.presses.Enqueue("OKButton");
			guild.StartCoroutine((IEnumerator)typeof(GuildController).GetMethod("WaitApply", flags).Invoke(guild, new object[] { current.GetValue(guild) }));
			// The apply is still posted and its message dialog still shows.
			Assert.True(WaitFor(() => { Program.AnswerDialog(); return GameServerStandIn.LastPosted("/guilds/apply") != null; }));
			Assert.True(WaitFor(() => DialogManager.instance.isActive));
		}

		[Fact]
		public void TheLeagueRankingRequestFillsTheRankingThePageReads()
		{
			LogicTests.LoadBase(1000);
			RankingController page = RankingController.instance;
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			FieldInfo cache = typeof(RankingController).GetField("leagueRankingCache", flags);
			// RequestLeagueRanking is private, so it is started by reflection; its reply lands in
			// leagueRankingCache.
			page.StartCoroutine((IEnumerator)typeof(RankingController).GetMethod("RequestLeagueRanking", flags).Invoke(page, null));

			Assert.True(WaitFor(() => cache.GetValue(page) != null));
			var ranking = (UserLeaguesRanking.Response)cache.GetValue(page);
			Assert.True(ranking.group_users.Length >= 2);
			// The row at own_rank belongs to the first user, and every listed user is in league 1.
			Assert.Equal("standin-user-1", ranking.group_users.Single(user => user.rank == ranking.own_rank).status.user_id);
			Assert.All(ranking.group_users, user => Assert.Equal(1u, user.status.league_id));
		}
	}
}
