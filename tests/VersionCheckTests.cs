/*
 * Tests the title screen's version check and its message board against pages served from a
 * per-process temp folder by a local text server. The game reaches that server through the
 * http_proxy setting made once in the static constructor. Serve writes each page, Checker builds
 * the version panel, and RunUntilShown pumps frames until a fetched label fills. The last test
 * stops the server and restarts it on the same port, so the proxy setting made once still points
 * at it.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The pages the game reads, served on this machine by the text server through http_proxy (read once per process).
public class VersionCheckTests : GameTest {
	static readonly string folder = Path.Combine(Path.GetTempPath(), "pages-" + Environment.ProcessId);
	/// <summary>
	/// Kept so the restart after the server is stopped can reuse the port that http_proxy already
	/// names.
	/// </summary>
	static readonly int port;

	static VersionCheckTests() {
		port = TextServer.Start(folder);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
	}

	static void Serve(string url, string text) {
		TextServer.Start(folder);
		string file = Path.Combine(folder, url.Substring("http://".Length));
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, text);
	}

	// The version panel of the title screen: version and changelog labels and the "new version" marks.
	static VersionChecker Checker() {
		var root = new GameObject("Version");
		// Adding the component while the object is inactive defers Unity's Awake until activation,
		// so the labels and marks below are assigned before it runs.
		root.SetActive(false);
		var checker = root.AddComponent<VersionChecker>();
		checker.versionLabel = Nodes.Child<UILabel>(root, "version");
		checker.changelogLabel = Nodes.Child<UILabel>(root, "changelog");
		checker.notifications = new[] { Nodes.Child(root, "new", false) };
		root.SetActive(true);
		return checker;
	}

	// The page arrives on another thread: run frames in real time until the label is filled.
	static void RunUntilShown(UILabel label) {
		// The loop is capped at 500 frames with 10 ms sleeps, about five seconds, after which an
		// empty label fails the assertions.
		for (int i = 0; i < 500 && label.text == ""; i++) {
			Host.Frame();
			Thread.Sleep(10);
		}
	}

	[Fact]
	public void AnOlderGameShowsTheChangelogAndTheBoardShowsItsPage() {
		Serve("http://textuploader.com/d4l4s/raw", "1.2\n- Soul Collector boss\n- Fixes");
		Serve("http://board.example/raw", "Double loot weekend!");
		VersionChecker checker = Checker();
		var board = new GameObject("Board").AddComponent<MessageBoard>();
		board.label = board.gameObject.AddComponent<UILabel>();
		RunUntilShown(checker.changelogLabel);
		RunUntilShown(board.label);
		Assert.Equal("Version 1.0", checker.versionLabel.text);
		Assert.Equal("Version 1.2\n- Soul Collector boss\n- Fixes", checker.changelogLabel.text);
		Assert.True(checker.notifications[0].activeSelf);
		Assert.Equal("Double loot weekend!", board.label.text);
		Assert.Empty(Host.Errors);
	}

	[Theory]
	[InlineData("1.0\n- Fixes", "your game is updated")]
	[InlineData("0.9\n- Old", "your game is updated")]
	[InlineData("1.10\n- Big update", "Version 1.10\n- Big update")]
	public void OnlyALaterVersionShowsItsChangelog(string page, string shown) {
		Serve("http://textuploader.com/d4l4s/raw", page);
		VersionChecker checker = Checker();
		RunUntilShown(checker.changelogLabel);
		Assert.Equal(shown, checker.changelogLabel.text);
		// The mark is expected to be active exactly when a changelog is shown instead of the
		// up-to-date text.
		Assert.Equal(shown != "your game is updated", checker.notifications[0].activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WithoutTheServerTheGameSaysItCantAccessIt() {
		TextServer.Stop();
		try {
			VersionChecker checker = Checker();
			RunUntilShown(checker.changelogLabel);
			Assert.Equal("can't access server", checker.changelogLabel.text);
			Assert.False(checker.notifications[0].activeSelf);
			Assert.Empty(Host.Errors);
		} finally {
			TextServer.Start(folder, port);
		}
	}
}
