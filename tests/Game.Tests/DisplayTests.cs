// The display side: game.display hands the modes' calls to vplayer, which spawns the text and image
// prefabs; the video layers, text animations, the display list and the totals screen run on the
// game's ticks. The game boots without the cabinet, so the boot screen stays and nothing else draws.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("cabinet")]
public class DisplayTests
{
	static Harness boot()
	{
		Harness h = Harness.Start(false);
		Assert.True(h.ticksUntil(() => h.shows("HARDWARE CONNECTION ISSUE"), 100), h.report());
		return h;
	}

	static appendTextX text(string objectName)
	{
		GameObject go = GameObject.Find(objectName);
		return go == null ? null : go.GetComponent<appendTextX>();
	}

	// A probe that counts events and keeps them from the modes below it.
	class probeMode : Mode
	{
		public int ballEnded;
		public int pageA;
		public int pageB;

		public probeMode(pinballController game) : base(game, 999999, "probeMode", "system")
		{
		}

		public bool evt_ball_ended()
		{
			ballEnded++;
			return false;
		}

		// Two display list pages; their names are base video keys.
		public bool dis_jerryPrompt1_A()
		{
			pageA++;
			Game.display.baseTextFlat("page", Game.TCMwhite, -5, 0f, 8f, "PAGE A", 640, 360);
			return true;
		}

		public bool dis_jerryPrompt1_B()
		{
			pageB++;
			Game.display.baseTextFlat("page", Game.TCMwhite, -5, 0f, 8f, "PAGE B", 640, 360);
			return true;
		}
	}

	[Fact]
	public void a_modes_text_and_image_are_shown_by_name_on_the_current_base_layer()
	{
		using Harness h = boot();
		h.game.machinemode.infoSlice("GAME RESTARTED", 2.0);
		h.ticks(2);

		string layer = h.vp.currentBaseParentName;
		Assert.Contains("text text_volume_level_" + layer + ": GAME RESTARTED", h.screen());
		Assert.Contains("image image_volume_info_slice:" + layer, h.screen());
		// The text sits on the layer, in front of the panel drawn at depth -50.
		GameObject textGO = GameObject.Find("text_volume_level_" + layer);
		Assert.Same(h.vp.getBaseParentGO() ?? h.vp.base_layer_B, textGO.transform.parent.gameObject);
		Assert.True(textGO.transform.position.z < GameObject.Find("image_volume_info_slice:" + layer).transform.position.z);
	}

	[Fact]
	public void arrows_are_drawn_over_their_shadow_and_taken_down_by_name_or_all_at_once()
	{
		using Harness h = boot();
		h.game.display.arrowLCD("blueArrow", 640, 275, 10f, 4, 0f, 100f, "blackArrow");
		h.game.display.arrowLCD("redArrow", 200, 320, 0f, 0);
		h.ticks(1);
		GameObject arrow = GameObject.Find("image_blueArrow");
		Assert.True(arrow.transform.position.z < GameObject.Find("image_blackArrow").transform.position.z);
		Assert.Equal(4, arrow.GetComponent<appendImage>().blink_speed);

		// As franklinMode.killFrankArrow does.
		h.game.display.destroy_image("image_blueArrow");
		h.ticks(1);
		Assert.DoesNotContain("image image_blueArrow", h.screen());
		Assert.Contains("image image_redArrow", h.screen());
		h.game.display.clearArrowsLCD();
		h.ticks(1);
		Assert.DoesNotContain(h.screen(), l => l.Contains("Arrow"));
	}

	[Fact]
	public void a_splash_pauses_the_base_video_and_its_end_resumes_it()
	{
		using Harness h = boot();
		h.game.display.videoBase("attract_top5");
		Assert.True(h.ticksUntil(() => !h.vp.base_A_loading && !h.vp.base_B_loading, 50), h.report());
		UnityEngine.Video.VideoPlayer baseVideo = h.vp.getBaseParentGO().GetComponent<UnityEngine.Video.VideoPlayer>();
		Assert.True(baseVideo.isPlaying);

		Assert.True(h.game.display.videoSplash("extra_ball_collected", 100, 0, false, true));
		Assert.True(h.ticksUntil(() => h.game.display.isSplashPlaying(), 50), h.report());
		Assert.False(baseVideo.isPlaying);
		Assert.Equal("extra_ball_collected", h.game.display.video_splash_get_current_name());
		// A lower priority splash is refused while it plays.
		Assert.False(h.game.display.videoSplash("extra_ball_collected", 50));

		Assert.True(h.ticksUntil(() => !h.game.display.isSplashPlaying(), 50 * 10), h.report());
		Assert.True(baseVideo.isPlaying);
		Assert.False(h.vp.getBasePauseState());
		Assert.Equal("off", h.game.display.video_splash_get_current_name());
	}

	[Fact]
	public void a_zoom_ends_and_starts_the_shake_chained_after_it()
	{
		using Harness h = boot();
		h.game.display.videoSplash("doorMagnaCaught", 100);
		h.game.display.splashTextChunky("CAPTURED", h.game.TCMoffwhite, h.game.TCMblack, 0, 12, "CAPTURED", 640, 225);
		textAnimate zoom = h.game.display.addAnimatedText(new textAnimate(h.game, "CAPTURED", "chunky", 640, 225, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3);
		textAnimate shake = h.game.display.addAnimatedText(new textAnimate(h.game, "CAPTURED", "chunky", 640, 225, 4, 4, "shake", "chainEnd"), "splash");
		GameObject captured = GameObject.Find("text_CAPTURED_" + h.vp.currentSplashParentName);

		h.ticks(5);
		Assert.True(captured.transform.localScale.x < 0.5f);
		Assert.False(shake.active);
		Vector3 rest = captured.transform.position;

		// 0.3 s is 15 ticks.
		h.ticks(15);
		Assert.Equal(1f, captured.transform.localScale.x, 3);
		Assert.True(shake.active);
		Assert.DoesNotContain(zoom, h.vp.textMove_splash_A.Concat(h.vp.textMove_splash_B));
		Assert.True(h.ticksUntil(() => !captured.transform.position.Equals(rest), 10));
	}

	[Fact]
	public void the_display_list_shows_its_pages_in_turn_with_their_base_videos()
	{
		using Harness h = boot();
		probeMode probe = new probeMode(h.game);
		h.game.add_mode(probe);
		h.game.displaylist.clearDisplayList();
		h.game.displaylist.addDisplayList("jerryPrompt1_A");
		h.game.displaylist.addDisplayList("jerryPrompt1_B");
		h.game.displaylist.runDisplayList();

		Assert.Equal(1, probe.pageA);
		Assert.True(h.ticksUntil(() => !h.vp.base_A_loading && !h.vp.base_B_loading, 50), h.report());
		Assert.True(h.shows("PAGE A"), h.report());
		// A page stays for its base video's length (5 s for the placeholder), then the next follows.
		h.ticks(50 * 4);
		Assert.Equal(0, probe.pageB);
		Assert.True(h.ticksUntil(() => h.shows("PAGE B"), 50 * 2), h.report());
		Assert.False(h.shows("PAGE A"));
		Assert.True(h.ticksUntil(() => probe.pageA == 2, 50 * 6), h.report());

		// A splash holds the page; its end gives the page its full time again.
		h.ticks(50);
		h.game.display.videoSplash("extra_ball_collected", 100);
		Assert.True(h.ticksUntil(() => !h.game.display.isSplashPlaying(), 50 * 10), h.report());
		h.ticks(50 * 4);
		Assert.Equal(1, probe.pageB);
	}

	[Fact]
	public void texts_keep_their_show_and_hide_times_and_blink()
	{
		using Harness h = boot();
		h.game.display.videoSplash("doorMagnaCaught", 100);
		h.game.display.splashTextFlat("late", h.game.TCMblack, 0f, 8f, "LATE", 640, 300, 0, 0.5, 1.0);
		h.game.display.splashTextChunky("blinker", h.game.TCMyellow, h.game.TCMblack, 0f, 8f, "BLINK", 640, 400, 5);
		string layer = h.vp.currentSplashParentName;
		appendTextX late = text("text_late_" + layer);
		appendTextX blinker = text("text_blinker_" + layer);
		Assert.Equal("LATE", late.text);
		Assert.Equal(h.game.TCMyellow, blinker.color);

		h.ticks(10);
		Assert.False(late.shown);
		h.ticks(20);
		Assert.True(late.shown);
		h.ticks(25);
		Assert.False(late.shown);

		// Speed 5 turns the text on and off every 5 ticks; update_chunky_text_blink(false) holds it.
		bool[] seen = Enumerable.Range(0, 10).Select(_ => { h.ticks(1); return blinker.shown; }).ToArray();
		Assert.Contains(true, seen);
		Assert.Contains(false, seen);
		h.game.display.update_chunky_text_blink("blinker", false);
		h.ticks(12);
		Assert.True(blinker.shown);
	}

	[Fact]
	public void the_totals_screen_at_the_end_of_a_ball_shows_its_lines_then_raises_ball_ended_once()
	{
		using Harness h = boot();
		probeMode probe = new probeMode(h.game);
		h.game.add_mode(probe);
		showTotalsMode totals = h.game.showTotalsMode;

		totals.addModeTotal("THE COOK", "MEAT ORDERS", "100,000", "MODE COMPLETE");
		totals.addModeTotal("THE COOK", "MODE TOTAL", "250,000", "MODE COMPLETE");
		totals.runModeTotals(false);
		Assert.True(h.ticksUntil(() => h.shows("MEAT ORDERS") && h.shows("THE COOK"), 10), h.report());
		// The ball ends while the lines still come up: eobMode adds its lines to this screen.
		Assert.True(totals.modestarted && totals.canUpdate);
		totals.endOfBallFlag = true;
		totals.addModeTotal("END OF BALL", "TOTAL BONUS", "40,000");

		Assert.True(h.ticksUntil(() => h.shows("TOTAL BONUS"), 50 * 3), h.report());
		Assert.True(h.shows("END OF BALL"));
		Assert.False(h.shows("MEAT ORDERS"));
		Assert.Equal(0, probe.ballEnded);
		Assert.True(h.ticksUntil(() => !totals.modestarted, 50 * 4), h.report());
		h.ticks(5);
		Assert.Equal(1, probe.ballEnded);
		Assert.Empty(totals.total_itemName);
		Assert.False(h.game.display.isSplashPlaying());

		// With nothing to show, the end of the ball passes straight on.
		totals.runModeTotals(true);
		h.ticks(2);
		Assert.Equal(2, probe.ballEnded);
	}

	[Fact]
	public void a_next_lit_announcement_waits_for_the_splash_then_shows_in_a_slice()
	{
		using Harness h = boot();
		h.game.addPlayer();
		h.game.current_player_number = 1;
		h.game.add_mode(new probeMode(h.game));
		h.game.showTotalsMode.addNextLit("KIRK", "kirk_thumb", "kirkModeStartPrompt");

		h.game.display.videoSplash("extra_ball_collected", 100);
		h.ticks(2);
		h.game.showTotalsMode.runNextLit();
		Assert.True(h.game.showTotalsMode.runNextLitAfterVideo);
		Assert.False(h.shows("KIRK"));

		Assert.True(h.ticksUntil(() => h.shows("KIRK"), 50 * 10), h.report());
		Assert.True(h.shows("IS LIT"));
		Assert.Contains("image image_kirk_thumb:slice", h.screen());
		Assert.True(h.game.showTotalsMode.modeNextSliceActive);
		Assert.Empty(h.game.players[0].nextModeName);
		// The slice slides off and the announcement is done.
		Assert.True(h.ticksUntil(() => !h.game.showTotalsMode.modeNextSliceActive, 50 * 10), h.report());
		Assert.False(h.shows("KIRK"));
	}
}
