/// <summary>
/// Constant Google Play Games identifiers for achievements, leaderboards and events, grouped only
/// by the name prefixes achievement_, leaderboard_ and event_. The event names pair addby or
/// removeby with a source. Because these are const, their values are copied into the calling code
/// at compile time, so any change needs the callers rebuilt. Member order carries no meaning, and
/// callers must use the names exactly as written.
/// </summary>
public static class GPGSIds
{
	public const string achievement_3 = "YOUR_ACHIEVEMENT_3_ID";

	public const string achievement_4 = "YOUR_ACHIEVEMENT_4_ID";

	public const string achievement_5 = "YOUR_ACHIEVEMENT_5_ID";

	public const string leaderboard_kill_the_king_trophy = "YOUR_LEADERBOARD_KILL_THE_KING_TROPHY_ID";

	public const string leaderboard_smash_hight_score = "YOUR_LEADERBOARD_SMASH_HIGHT_SCORE_ID";

	public const string event_addby_share = "YOUR_EVENT_ADDBY_SHARE_ID";

	public const string achievement_2 = "YOUR_ACHIEVEMENT_2_ID";

	public const string event_removeby_boost = "YOUR_EVENT_REMOVEBY_BOOST_ID";

	public const string leaderboard_trophy = "YOUR_LEADERBOARD_TROPHY_ID";

	public const string leaderboard_kill_the_king_hight_score = "YOUR_LEADERBOARD_KILL_THE_KING_HIGHT_SCORE_ID";

	public const string event_removeby_chracters = "YOUR_EVENT_REMOVEBY_CHRACTERS_ID";

	public const string leaderboard_smash_trophy = "YOUR_LEADERBOARD_SMASH_TROPHY_ID";

	public const string leaderboard_one_sword_pro = "YOUR_LEADERBOARD_ONE_SWORD_PRO_ID";

	public const string event_addby_invite = "YOUR_EVENT_ADDBY_INVITE_ID";

	public const string event_addby_iap = "YOUR_EVENT_ADDBY_IAP_ID";

	public const string event_addby_gameplayreward = "YOUR_EVENT_ADDBY_GAMEPLAYREWARD_ID";

	public const string event_addby_video = "YOUR_EVENT_ADDBY_VIDEO_ID";

	public const string event_addby_dailyrewards = "YOUR_EVENT_ADDBY_DAILYREWARDS_ID";

	public const string event_removeby_buylife = "YOUR_EVENT_REMOVEBY_BUYLIFE_ID";

	public const string event_addby_bonus = "YOUR_EVENT_ADDBY_BONUS_ID";

	public const string achievement_1 = "YOUR_ACHIEVEMENT_1_ID";

	public const string leaderboard_best_score = "YOUR_LEADERBOARD_BEST_SCORE_ID";
}
