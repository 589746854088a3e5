/*
 * Holds twenty game audit counters, covering coins, games, play time, modes, hook multiballs, lane
 * drains, extra balls and replays, as public setting_options fields on an IOFeature. Every field
 * is built from the same arguments apart from its label and a final tag, which is "time" for the
 * two play-time figures and "#" for the rest.
 */
using UnityEngine;

// InOut feature to hold audit variables
public class Game_Audits: IOFeature
{
	/// <summary>
	/// Each counter starts from the same two-element array { 0, 0 } and the arguments 0 and 1. Only
	/// the label string and the tag differ, so a new audit is added by copying one line and
	/// changing those two strings.
	/// </summary>
	public setting_options
		 coins_inserted = new setting_options(new object[] { 0, 0 }, 0, 1, "COINS INSERTED", "#"),
		 games_played = new setting_options(new object[] { 0, 0 }, 0, 1, "GAMES PLAYED", "#"),
		 total_seconds_played = new setting_options(new object[] { 0, 0 }, 0, 1, "TOTAL TIME PLAYED", "time"),
		 average_game_length = new setting_options(new object[] { 0, 0 }, 0, 1, "AVERAGE GAME LENGTH", "time"),
		 total_modes_started = new setting_options(new object[] { 0, 0 }, 0, 1, "TOTAL MODES STARTED", "#"),
		 average_modes_started = new setting_options(new object[] { 0, 0 }, 0, 1, "AVERAGE MODES STARTED", "#"),
		 total_modes_completed = new setting_options(new object[] { 0, 0 }, 0, 1, "TOTAL MODES COMPLETED", "#"),
		 average_modes_completed = new setting_options(new object[] { 0, 0 }, 0, 1, "AVERAGE MODES COMPLETED", "#"),
		 total_hook_multiballs_started = new setting_options(new object[] { 0, 0 }, 0, 1, "TOTAL HOOK MULTIBALLS STARTED", "#"),
		 average_hook_multiballs_started = new setting_options(new object[] { 0, 0 }, 0, 1, "AVERAGE HOOK MULTIBALLS STARTED", "#"),
		 total_hook_multiballs_completed = new setting_options(new object[] { 0, 0 }, 0, 1, "TOTAL HOOK MULTIBALLS COMPLETED", "#"),
		 average_hook_multiballs_completed = new setting_options(new object[] { 0, 0 }, 0, 1, "AVERAGE HOOK MULTIBALLS COMPLETED", "#"),
		 left_lane_drains = new setting_options(new object[] { 0, 0 }, 0, 1, "LEFT LANE DRAINS", "#"),
		 right_lane_drains = new setting_options(new object[] { 0, 0 }, 0, 1, "RIGHT LANE DRAINS", "#"),
		 extra_balls_lit = new setting_options(new object[] { 0, 0 }, 0, 1, "EXTRA BALLS LIT", "#"),
		 extra_balls_awarded = new setting_options(new object[] { 0, 0 }, 0, 1, "EXTRA BALLS AWARDED", "#"),
		 replaysAwarded = new setting_options(new object[] { 0, 0 }, 0, 1, "REPLAYS AWARDED", "#"),
		 replayBackdowns = new setting_options(new object[] { 0, 0 }, 0, 1, "REPLAY BACKDOWNS", "#"),
		 replayIncreases = new setting_options(new object[] { 0, 0 }, 0, 1, "REPLAY INCREASES", "#"),
		 highscore_credits_awards = new setting_options(new object[] { 0, 0 }, 0, 1, "HIGHSCORE CREDITS AWARDED", "#");

	/// <summary>
	/// The filename is first passed to the IOFeature base constructor and is then stored on this
	/// instance as well.
	/// </summary>
	public Game_Audits(string filename): base(filename)
	{
		this.filename = filename;
	}
}
