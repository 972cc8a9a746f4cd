using System;
using LanleVoHost;
using UnityEngine;

namespace LanleVo.Tests
{
	using Xunit;
	using static ScreensTests;
	using Assert = Xunit.Assert;

	// The nav panel's Chat tab in a world launched from the main menu: a chat line typed and sent from the chat window.
	[Collection("Engine")]
	public class ChatTests : IDisposable
	{
		public ChatTests(OnlineTests.ServiceFixture fixture)
		{
			Environment.SetEnvironmentVariable("PLAYERIO_URL", fixture.Service.Url);
		}

		public void Dispose()
		{
			SceneBuilder.Quit();
		}

		[Fact]
		public void ChatLineTypedInTheChatWindowShowsInIt()
		{
			StartWorld();
			Assert.True(Program.Run("press Globals/NavPanel/NavPanelTab/Chat"));
			Until("text Game/GlobalChatPrefab(Clone)/ScrollList/ChatNamePrototype(Clone)/Text: Standalone:");
			Assert.True(Program.Run("type Game/GlobalChatPrefab(Clone)/TextEntryArea Hello kingdom"));
			Assert.True(Program.Run("key Return"));
			Until("text Game/GlobalChatPrefab(Clone)/ScrollList/ChatTextPrototype(Clone)/Text: Hello kingdom");
		}
	}
}
