namespace view.components.sound
{
	/// <summary>
	/// Sound ids. An FX id is the name of its file under Resources/Sound; the reward fly and end ids
	/// get a number 1 to 8 appended. Island music and ambience ids are also their file names.
	/// </summary>
	public static class SoundNames
	{
		public const string FX_BRICK_ASSEMBLE = "fx_bricks_assemble_long";
		public const string FX_BRICK_ASSEMBLE_END = "fx_bricks_assemble_end_long";
		public const string FX_BRICK_ASSEMBLE_JUMP = "fx_assembled_part_jumps";

		public const string FX_BRICK_REWARD_APPEAR_1 = "fx_bricks_appear_pop_1";
		public const string FX_BRICK_REWARD_APPEAR_2 = "fx_bricks_appear_pop_2";
		public const string FX_BRICK_REWARD_APPEAR_3 = "fx_bricks_appear_pop_3";
		public const string FX_BRICK_REWARD_APPEAR_4 = "fx_bricks_appear_pop_4";
		public const string FX_BRICK_REWARD_FLY = "fx_bricks_fly_begin_pop_";
		public const string FX_BRICK_REWARD_END = "fx_bricks_fly_end_ding_";

		public const string FX_ALERT = "fx_alert_beep";

		public const string FX_ACHIVEMENT_PANEL_IN = "fx_achievement_fly_in_anim";
		public const string FX_ACHIVEMENT_PANEL_OUT = "fx_achievement_fly_out_anim";
		public const string FX_ACHIVEMENT_PANEL_ON_IN = "fx_achievement_land_ding";

		public const string FX_REWARD_WINDOW = "fx_blueprint_earned_popup";

		public const string FX_ZOOM_IN = "fx_zoom_in";
		public const string FX_ZOOM_OUT = "fx_zoom_out";

		public const string FX_SLOT_APPEAR = "fx_slot_appears";

		public const string FX_CLICK = "fx_ui_button_click";

		public static string GetIslandMusicName(string islandId)
		{
			return "music_" + islandId;
		}

		public static string GetIslandAmbienceName(string islandId)
		{
			return "ambience_" + islandId;
		}

		/// <summary>
		/// A model's own sound, unique across models: "Car" and "engine" give "Car_engine".
		/// </summary>
		public static string GetModelSoundId(string modelId, string soundId)
		{
			return modelId + "_" + soundId;
		}
	}
}
