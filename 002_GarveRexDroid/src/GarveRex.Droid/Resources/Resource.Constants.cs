// The resource ids the three designer partials lack, numbered as aapt does (0x7f, type byte, entry).
#pragma warning disable 1591

namespace GarveRex.Droid
{
	public partial class Resource
	{
		public partial class Array
		{
			// aapt resource value: 0x7f0e0000
			public const int food_values = 2131623936;

			// aapt resource value: 0x7f0e0001
			public const int map_style_entries = 2131623937;

			// aapt resource value: 0x7f0e0002
			public const int map_style_values = 2131623938;

			// aapt resource value: 0x7f0e000a
			public const int new_run_layout_entries = 2131623946;

			// aapt resource value: 0x7f0e000b
			public const int new_run_layout_values = 2131623947;

			// aapt resource value: 0x7f0e0003
			public const int periodic_entries = 2131623939;

			// aapt resource value: 0x7f0e0004
			public const int periodic_values = 2131623940;

			// aapt resource value: 0x7f0e0005
			public const int sex_entries = 2131623941;

			// aapt resource value: 0x7f0e0006
			public const int sex_values = 2131623942;

			// aapt resource value: 0x7f0e0007
			public const int unit_entries = 2131623943;

			// aapt resource value: 0x7f0e0008
			public const int unit_values = 2131623944;

			// aapt resource value: 0x7f0e0009
			public const int walking_speed_values = 2131623945;
		}

		public partial class Color
		{
			// aapt resource value: 0x7f0b0000
			public const int accent = 2131427328;

			// aapt resource value: 0x7f0b0001
			public const int ChartMaxLabels = 2131427329;

			// aapt resource value: 0x7f0b0002
			public const int ChartMinLabels = 2131427330;

			// aapt resource value: 0x7f0b0003
			public const int GraphLabels = 2131427331;

			// aapt resource value: 0x7f0b0004
			public const int heartrateRed = 2131427332;

			// aapt resource value: 0x7f0b0005
			public const int heartrateRedLight = 2131427333;

			// aapt resource value: 0x7f0b0006
			public const int intensity_high = 2131427334;

			// aapt resource value: 0x7f0b0007
			public const int intensity_low = 2131427335;

			// aapt resource value: 0x7f0b0008
			public const int intensity_mid = 2131427336;

			// aapt resource value: 0x7f0b0009
			public const int lightTextColor = 2131427337;

			// aapt resource value: 0x7f0b000a
			public const int myPrimaryDark = 2131427338;

			// aapt resource value: 0x7f0b000b
			public const int primary = 2131427339;

			// aapt resource value: 0x7f0b000c
			public const int primaryDark = 2131427340;

			// aapt resource value: 0x7f0b000d
			public const int primaryLight = 2131427341;

			// aapt resource value: 0x7f0b000e
			public const int windowBackgroundColor = 2131427342;
		}

		public partial class Dimension
		{
			// aapt resource value: 0x7f0a0000
			public const int BaseFontSize = 2131361792;

			// aapt resource value: 0x7f0a0001
			public const int fastest_distances_button_space_between_rows = 2131361793;

			// aapt resource value: 0x7f0a0002
			public const int fastest_distances_font_size = 2131361794;

			// aapt resource value: 0x7f0a0003
			public const int fastest_distances_space_between_button_and_icon = 2131361795;

			// aapt resource value: 0x7f0a0004
			public const int GraphLabels = 2131361796;

			// aapt resource value: 0x7f0a0005
			public const int GraphRectWidth = 2131361797;

			// aapt resource value: 0x7f0a0006
			public const int IntermediateFontSize = 2131361798;

			// aapt resource value: 0x7f0a0007
			public const int normal_text_size = 2131361799;

			// aapt resource value: 0x7f0a0008
			public const int small_text_size = 2131361800;

			// aapt resource value: 0x7f0a0009
			public const int speed_plot_font_size = 2131361801;

			// aapt resource value: 0x7f0a000a
			public const int speed_plot_stroke_width = 2131361802;

			// aapt resource value: 0x7f0a000b
			public const int text_header_hr = 2131361803;

			// aapt resource value: 0x7f0a000c
			public const int text_header_nohr = 2131361804;
		}

		public partial class Drawable
		{
			// aapt resource value: 0x7f020000
			public const int abc_ic_ab_back_material = 2130837504;

			// aapt resource value: 0x7f020001
			public const int close_white = 2130837505;

			// aapt resource value: 0x7f020002
			public const int comet_rat = 2130837506;

			// aapt resource value: 0x7f020003
			public const int current_position_icon = 2130837507;

			// aapt resource value: 0x7f020004
			public const int custom_progress_bar_horizontal_fast = 2130837508;

			// aapt resource value: 0x7f020005
			public const int custom_progress_bar_horizontal_intermediate = 2130837509;

			// aapt resource value: 0x7f020006
			public const int custom_progress_bar_horizontal_slow = 2130837510;

			// aapt resource value: 0x7f020007
			public const int divider = 2130837511;

			// aapt resource value: 0x7f020008
			public const int down_arrow = 2130837512;

			// aapt resource value: 0x7f020009
			public const int gear_hmr = 2130837513;

			// aapt resource value: 0x7f02000a
			public const int gear_other = 2130837514;

			// aapt resource value: 0x7f02000b
			public const int gear_shoes = 2130837515;

			// aapt resource value: 0x7f02000c
			public const int ic_action_back = 2130837516;

			// aapt resource value: 0x7f02000d
			public const int ic_arrow_down_white_24dp = 2130837517;

			// aapt resource value: 0x7f02000e
			public const int ic_close_white_24dp = 2130837518;

			// aapt resource value: 0x7f02000f
			public const int ic_FAB_pause = 2130837519;

			// aapt resource value: 0x7f020010
			public const int ic_FAB_play = 2130837520;

			// aapt resource value: 0x7f020011
			public const int ic_home_feedback_collapse = 2130837521;

			// aapt resource value: 0x7f020012
			public const int ic_home_feedback_expand = 2130837522;

			// aapt resource value: 0x7f020109
			public const int ic_notification = 2130837769;

			// aapt resource value: 0x7f020013
			public const int ic_white_arrow_back = 2130837523;

			// aapt resource value: 0x7f020014
			public const int icon = 2130837524;

			// aapt resource value: 0x7f020015
			public const int icon_backarrow = 2130837525;

			// aapt resource value: 0x7f020016
			public const int icon_close = 2130837526;

			// aapt resource value: 0x7f020017
			public const int icon_down_arrow = 2130837527;

			// aapt resource value: 0x7f020018
			public const int icon_up_arrow = 2130837528;

			// aapt resource value: 0x7f020019
			public const int left_arrow_small_large = 2130837529;

			// aapt resource value: 0x7f02001a
			public const int location_dot = 2130837530;

			// aapt resource value: 0x7f02001b
			public const int markerYou = 2130837531;

			// aapt resource value: 0x7f02001c
			public const int radiobutton_10000m = 2130837532;

			// aapt resource value: 0x7f02001d
			public const int radiobutton_1000m = 2130837533;

			// aapt resource value: 0x7f02001e
			public const int radiobutton_1500m = 2130837534;

			// aapt resource value: 0x7f02001f
			public const int radiobutton_1mile = 2130837535;

			// aapt resource value: 0x7f020020
			public const int radiobutton_25000m = 2130837536;

			// aapt resource value: 0x7f020021
			public const int radiobutton_3000m = 2130837537;

			// aapt resource value: 0x7f020022
			public const int radiobutton_5000m = 2130837538;

			// aapt resource value: 0x7f020023
			public const int radiobutton_5miles = 2130837539;

			// aapt resource value: 0x7f020024
			public const int radiobutton_halfmarathon = 2130837540;

			// aapt resource value: 0x7f020025
			public const int radiobutton_marathon = 2130837541;

			// aapt resource value: 0x7f020026
			public const int record = 2130837542;

			// aapt resource value: 0x7f020027
			public const int row_checked = 2130837543;

			// aapt resource value: 0x7f020028
			public const int Toolbar_BackArrow = 2130837544;

			// aapt resource value: 0x7f020029
			public const int unnamed = 2130837545;

			// aapt resource value: 0x7f02002a
			public const int ic_tab_diary = 2130837546;

			// aapt resource value: 0x7f02002b
			public const int ic_tab_diary_selected = 2130837547;

			// aapt resource value: 0x7f02002c
			public const int ic_tab_gear = 2130837548;

			// aapt resource value: 0x7f02002d
			public const int ic_tab_gear_selected = 2130837549;

			// aapt resource value: 0x7f02002e
			public const int ic_tab_home = 2130837550;

			// aapt resource value: 0x7f02002f
			public const int ic_tab_home_selected = 2130837551;

			// aapt resource value: 0x7f020030
			public const int ic_tab_stats = 2130837552;

			// aapt resource value: 0x7f020031
			public const int ic_tab_stats_selected = 2130837553;
		}

		public partial class Id
		{
			// aapt resource value: 0x7f0c01b5
			public const int action_save = 2131493301;

			// aapt resource value: 0x7f0c01b6
			public const int averageHrChart = 2131493302;

			// aapt resource value: 0x7f0c01b7
			public const int battery_saver_distance = 2131493303;

			// aapt resource value: 0x7f0c01b8
			public const int battery_saver_pace = 2131493304;

			// aapt resource value: 0x7f0c01b9
			public const int battery_saver_progress = 2131493305;

			// aapt resource value: 0x7f0c01ba
			public const int battery_saver_startstop = 2131493306;

			// aapt resource value: 0x7f0c01bb
			public const int battery_saver_time = 2131493307;

			// aapt resource value: 0x7f0c01bc
			public const int bullet_text = 2131493308;

			// aapt resource value: 0x7f0c01bd
			public const int button_help_standard = 2131493309;

			// aapt resource value: 0x7f0c01be
			public const int button_startstop_standard = 2131493310;

			// aapt resource value: 0x7f0c01bf
			public const int delete = 2131493311;

			// aapt resource value: 0x7f0c01c0
			public const int details_toolbar = 2131493312;

			// aapt resource value: 0x7f0c01c1
			public const int diary_delete = 2131493313;

			// aapt resource value: 0x7f0c01c2
			public const int diary_empty = 2131493314;

			// aapt resource value: 0x7f0c01c3
			public const int diary_export = 2131493315;

			// aapt resource value: 0x7f0c01c4
			public const int diary_run_detail_bullet_notes = 2131493316;

			// aapt resource value: 0x7f0c01c5
			public const int diary_run_detail_distance = 2131493317;

			// aapt resource value: 0x7f0c01c6
			public const int diary_run_detail_duration = 2131493318;

			// aapt resource value: 0x7f0c01c7
			public const int diary_run_detail_fetching_elevation = 2131493319;

			// aapt resource value: 0x7f0c01c8
			public const int diary_run_detail_full_screen = 2131493320;

			// aapt resource value: 0x7f0c01c9
			public const int diary_run_detail_heart_rate_unit = 2131493321;

			// aapt resource value: 0x7f0c01ca
			public const int diary_run_detail_heart_rate_value = 2131493322;

			// aapt resource value: 0x7f0c01cb
			public const int diary_run_detail_pace = 2131493323;

			// aapt resource value: 0x7f0c01cc
			public const int diary_run_detail_retry_elevation = 2131493324;

			// aapt resource value: 0x7f0c01cd
			public const int diary_run_detail_start = 2131493325;

			// aapt resource value: 0x7f0c01ce
			public const int diary_run_detail_temperature = 2131493326;

			// aapt resource value: 0x7f0c01cf
			public const int diary_run_detail_trackname = 2131493327;

			// aapt resource value: 0x7f0c01d0
			public const int diary_run_detail_unreliable = 2131493328;

			// aapt resource value: 0x7f0c01d1
			public const int diary_run_detail_weather = 2131493329;

			// aapt resource value: 0x7f0c01d2
			public const int diary_runs = 2131493330;

			// aapt resource value: 0x7f0c01d3
			public const int diary_select_gear_list = 2131493331;

			// aapt resource value: 0x7f0c01d4
			public const int diary_select_gear_none = 2131493332;

			// aapt resource value: 0x7f0c01d5
			public const int diary_sync = 2131493333;

			// aapt resource value: 0x7f0c01d6
			public const int diary_syncing = 2131493334;

			// aapt resource value: 0x7f0c01d7
			public const int diary_view_elevation_chart_layout = 2131493335;

			// aapt resource value: 0x7f0c01d8
			public const int diary_view_elevation_plot_titel = 2131493336;

			// aapt resource value: 0x7f0c01d9
			public const int diary_view_menu_change_title = 2131493337;

			// aapt resource value: 0x7f0c01da
			public const int diary_view_menu_delete = 2131493338;

			// aapt resource value: 0x7f0c01db
			public const int diary_view_menu_excluderecords_hide = 2131493339;

			// aapt resource value: 0x7f0c01dc
			public const int diary_view_menu_excluderecords_show = 2131493340;

			// aapt resource value: 0x7f0c01dd
			public const int diary_view_menu_export = 2131493341;

			// aapt resource value: 0x7f0c01de
			public const int diary_view_menu_share = 2131493342;

			// aapt resource value: 0x7f0c01df
			public const int diary_view_menu_update_gear = 2131493343;

			// aapt resource value: 0x7f0c01e0
			public const int diary_view_menu_update_trackname = 2131493344;

			// aapt resource value: 0x7f0c01e1
			public const int diary_view_pace_chart_average_pace_caption = 2131493345;

			// aapt resource value: 0x7f0c01e2
			public const int diary_view_pace_chart_layout = 2131493346;

			// aapt resource value: 0x7f0c01e3
			public const int diary_view_pace_chart_titel = 2131493347;

			// aapt resource value: 0x7f0c01e4
			public const int diary_view_title_text = 2131493348;

			// aapt resource value: 0x7f0c01e5
			public const int diaryview_run_detail_bottom_splits_table_tabs = 2131493349;

			// aapt resource value: 0x7f0c01e6
			public const int diaryview_run_detail_bottom_splits_table_viewpager = 2131493350;

			// aapt resource value: 0x7f0c01e7
			public const int diaryview_run_detail_bottom_training_table = 2131493351;

			// aapt resource value: 0x7f0c01e8
			public const int diaryview_run_detail_bottom_training_table_color_bar = 2131493352;

			// aapt resource value: 0x7f0c01e9
			public const int diaryview_run_detail_bottom_training_table_hr_header = 2131493353;

			// aapt resource value: 0x7f0c01ea
			public const int diaryview_run_detail_bottom_training_table_interval_actualpace = 2131493354;

			// aapt resource value: 0x7f0c01eb
			public const int diaryview_run_detail_bottom_training_table_interval_distance = 2131493355;

			// aapt resource value: 0x7f0c01ec
			public const int diaryview_run_detail_bottom_training_table_interval_distance_header = 2131493356;

			// aapt resource value: 0x7f0c01ed
			public const int diaryview_run_detail_bottom_training_table_interval_fastest_header = 2131493357;

			// aapt resource value: 0x7f0c01ee
			public const int diaryview_run_detail_bottom_training_table_interval_hr = 2131493358;

			// aapt resource value: 0x7f0c01ef
			public const int diaryview_run_detail_bottom_training_table_interval_score = 2131493359;

			// aapt resource value: 0x7f0c01f0
			public const int diaryview_run_detail_bottom_training_table_interval_targetpace = 2131493360;

			// aapt resource value: 0x7f0c01f1
			public const int diaryview_run_detail_fastest_distances_group1 = 2131493361;

			// aapt resource value: 0x7f0c01f2
			public const int diaryview_run_detail_fastest_distances_group2 = 2131493362;

			// aapt resource value: 0x7f0c01f3
			public const int Distance = 2131493363;

			// aapt resource value: 0x7f0c01f4
			public const int edit = 2131493364;

			// aapt resource value: 0x7f0c01f5
			public const int fab_menu_intervals = 2131493365;

			// aapt resource value: 0x7f0c01f6
			public const int fab_menu_log = 2131493366;

			// aapt resource value: 0x7f0c01f7
			public const int fab_menu_pacer = 2131493367;

			// aapt resource value: 0x7f0c01f8
			public const int fab_quick_settings = 2131493368;

			// aapt resource value: 0x7f0c01f9
			public const int fab_quicksettings_standard = 2131493369;

			// aapt resource value: 0x7f0c01fa
			public const int fastest_distances_map = 2131493370;

			// aapt resource value: 0x7f0c01fb
			public const int full_stats_records = 2131493371;

			// aapt resource value: 0x7f0c01fc
			public const int full_stats_track_records = 2131493372;

			// aapt resource value: 0x7f0c01fd
			public const int gear_add = 2131493373;

			// aapt resource value: 0x7f0c01fe
			public const int gear_default = 2131493374;

			// aapt resource value: 0x7f0c01ff
			public const int gear_menu_delete = 2131493375;

			// aapt resource value: 0x7f0c0200
			public const int gear_menu_edit = 2131493376;

			// aapt resource value: 0x7f0c0201
			public const int gear_menu_share = 2131493377;

			// aapt resource value: 0x7f0c0202
			public const int gear_mileage = 2131493378;

			// aapt resource value: 0x7f0c0203
			public const int gear_name = 2131493379;

			// aapt resource value: 0x7f0c0204
			public const int gear_type_hrm = 2131493380;

			// aapt resource value: 0x7f0c0205
			public const int gear_type_other = 2131493381;

			// aapt resource value: 0x7f0c0206
			public const int gear_type_shoes = 2131493382;

			// aapt resource value: 0x7f0c0207
			public const int GearListView = 2131493383;

			// aapt resource value: 0x7f0c0208
			public const int gearRecyclerView = 2131493384;

			// aapt resource value: 0x7f0c0209
			public const int GeoMap = 2131493385;

			// aapt resource value: 0x7f0c020a
			public const int help_text = 2131493386;

			// aapt resource value: 0x7f0c020b
			public const int home_feed = 2131493387;

			// aapt resource value: 0x7f0c020c
			public const int interval_add = 2131493388;

			// aapt resource value: 0x7f0c020d
			public const int interval_add_segment = 2131493389;

			// aapt resource value: 0x7f0c020e
			public const int interval_bar = 2131493390;

			// aapt resource value: 0x7f0c020f
			public const int interval_distance_remaining = 2131493391;

			// aapt resource value: 0x7f0c0210
			public const int interval_faster = 2131493392;

			// aapt resource value: 0x7f0c0211
			public const int interval_heart_rate = 2131493393;

			// aapt resource value: 0x7f0c0212
			public const int interval_name = 2131493394;

			// aapt resource value: 0x7f0c0213
			public const int interval_pace = 2131493395;

			// aapt resource value: 0x7f0c0214
			public const int interval_save_and_run = 2131493396;

			// aapt resource value: 0x7f0c0215
			public const int interval_slower = 2131493397;

			// aapt resource value: 0x7f0c0216
			public const int interval_startstop = 2131493398;

			// aapt resource value: 0x7f0c0217
			public const int interval_time_remaining = 2131493399;

			// aapt resource value: 0x7f0c0218
			public const int interval_title = 2131493400;

			// aapt resource value: 0x7f0c0219
			public const int interval_trainings = 2131493401;

			// aapt resource value: 0x7f0c021a
			public const int IntervalAmountLeft = 2131493402;

			// aapt resource value: 0x7f0c021b
			public const int intervalDistanceButton = 2131493403;

			// aapt resource value: 0x7f0c021c
			public const int intervalTimeButton = 2131493404;

			// aapt resource value: 0x7f0c021d
			public const int lblLogRun = 2131493405;

			// aapt resource value: 0x7f0c021e
			public const int lightleak_view = 2131493406;

			// aapt resource value: 0x7f0c021f
			public const int log_run_distance = 2131493407;

			// aapt resource value: 0x7f0c0220
			public const int log_run_save = 2131493408;

			// aapt resource value: 0x7f0c0221
			public const int main_toolbar = 2131493409;

			// aapt resource value: 0x7f0c0222
			public const int map_run_w_ver = 2131493410;

			// aapt resource value: 0x7f0c0223
			public const int menu_delete = 2131493411;

			// aapt resource value: 0x7f0c0224
			public const int menu_item_email = 2131493412;

			// aapt resource value: 0x7f0c0225
			public const int menu_item_help = 2131493413;

			// aapt resource value: 0x7f0c0226
			public const int menu_item_login = 2131493414;

			// aapt resource value: 0x7f0c0227
			public const int menu_item_logout = 2131493415;

			// aapt resource value: 0x7f0c0228
			public const int menu_item_rateme = 2131493416;

			// aapt resource value: 0x7f0c0229
			public const int menu_item_settings = 2131493417;

			// aapt resource value: 0x7f0c022a
			public const int menu_table = 2131493418;

			// aapt resource value: 0x7f0c022b
			public const int minutesTrainedChart = 2131493419;

			// aapt resource value: 0x7f0c022c
			public const int notes_edit = 2131493420;

			// aapt resource value: 0x7f0c022d
			public const int pacer_countdown = 2131493421;

			// aapt resource value: 0x7f0c022e
			public const int pacer_delta_to_record = 2131493422;

			// aapt resource value: 0x7f0c022f
			public const int pacer_distance = 2131493423;

			// aapt resource value: 0x7f0c0230
			public const int pacer_faster_than_record = 2131493424;

			// aapt resource value: 0x7f0c0231
			public const int pacer_goal_time = 2131493425;

			// aapt resource value: 0x7f0c0232
			public const int pacer_heart_rate = 2131493426;

			// aapt resource value: 0x7f0c0233
			public const int pacer_negative_splits = 2131493427;

			// aapt resource value: 0x7f0c0234
			public const int pacer_pace = 2131493428;

			// aapt resource value: 0x7f0c0235
			public const int pacer_projected_time = 2131493429;

			// aapt resource value: 0x7f0c0236
			public const int pacer_splits = 2131493430;

			// aapt resource value: 0x7f0c0237
			public const int pacer_start = 2131493431;

			// aapt resource value: 0x7f0c0238
			public const int pacer_startstop = 2131493432;

			// aapt resource value: 0x7f0c0239
			public const int pacer_suggested_time = 2131493433;

			// aapt resource value: 0x7f0c023a
			public const int pacer_surrender = 2131493434;

			// aapt resource value: 0x7f0c023b
			public const int pacerSlider = 2131493435;

			// aapt resource value: 0x7f0c023c
			public const int pager = 2131493436;

			// aapt resource value: 0x7f0c023d
			public const int pause_discard = 2131493437;

			// aapt resource value: 0x7f0c023e
			public const int pause_resume = 2131493438;

			// aapt resource value: 0x7f0c023f
			public const int pause_save = 2131493439;

			// aapt resource value: 0x7f0c027c
			public const int pause_help = 2131493500;

			// aapt resource value: 0x7f0c027d
			public const int pause_settings = 2131493501;

			// aapt resource value: 0x7f0c0240
			public const int pausedTextView = 2131493440;

			// aapt resource value: 0x7f0c0241
			public const int quick_help_interval = 2131493441;

			// aapt resource value: 0x7f0c0242
			public const int quick_help_standard = 2131493442;

			// aapt resource value: 0x7f0c0243
			public const int QuickHelpHeader = 2131493443;

			// aapt resource value: 0x7f0c0244
			public const int QuickSettings = 2131493444;

			// aapt resource value: 0x7f0c0245
			public const int selectedIntervalIndicator = 2131493445;

			// aapt resource value: 0x7f0c0246
			public const int skip = 2131493446;

			// aapt resource value: 0x7f0c0247
			public const int slider = 2131493447;

			// aapt resource value: 0x7f0c0248
			public const int split_list = 2131493448;

			// aapt resource value: 0x7f0c0249
			public const int stats_average_distance = 2131493449;

			// aapt resource value: 0x7f0c024a
			public const int stats_average_hr = 2131493450;

			// aapt resource value: 0x7f0c024b
			public const int stats_average_stride_rate = 2131493451;

			// aapt resource value: 0x7f0c024c
			public const int stats_average_time = 2131493452;

			// aapt resource value: 0x7f0c024d
			public const int stats_details = 2131493453;

			// aapt resource value: 0x7f0c024e
			public const int stats_empty = 2131493454;

			// aapt resource value: 0x7f0c024f
			public const int stats_end_date = 2131493455;

			// aapt resource value: 0x7f0c0250
			public const int stats_filter_custom = 2131493456;

			// aapt resource value: 0x7f0c0251
			public const int stats_filter_month = 2131493457;

			// aapt resource value: 0x7f0c0252
			public const int stats_filter_total = 2131493458;

			// aapt resource value: 0x7f0c0253
			public const int stats_filter_week = 2131493459;

			// aapt resource value: 0x7f0c0254
			public const int stats_filter_year = 2131493460;

			// aapt resource value: 0x7f0c0255
			public const int stats_furthest_run = 2131493461;

			// aapt resource value: 0x7f0c0256
			public const int stats_longest_run = 2131493462;

			// aapt resource value: 0x7f0c0257
			public const int stats_most_calories = 2131493463;

			// aapt resource value: 0x7f0c0258
			public const int stats_start_date = 2131493464;

			// aapt resource value: 0x7f0c0259
			public const int stats_total_calories = 2131493465;

			// aapt resource value: 0x7f0c025a
			public const int stats_total_distance = 2131493466;

			// aapt resource value: 0x7f0c025b
			public const int stats_total_runs = 2131493467;

			// aapt resource value: 0x7f0c025c
			public const int stats_total_steps = 2131493468;

			// aapt resource value: 0x7f0c025d
			public const int stats_total_time = 2131493469;

			// aapt resource value: 0x7f0c025e
			public const int submit = 2131493470;

			// aapt resource value: 0x7f0c025f
			public const int text_currenthr_standard = 2131493471;

			// aapt resource value: 0x7f0c0260
			public const int text_distance_standard = 2131493472;

			// aapt resource value: 0x7f0c0261
			public const int text_gps_standard = 2131493473;

			// aapt resource value: 0x7f0c0262
			public const int text_heartrate_standard = 2131493474;

			// aapt resource value: 0x7f0c0263
			public const int text_pace_standard = 2131493475;

			// aapt resource value: 0x7f0c0264
			public const int text_progress_standard = 2131493476;

			// aapt resource value: 0x7f0c0265
			public const int text_time_standard = 2131493477;

			// aapt resource value: 0x7f0c0266
			public const int text_veiw = 2131493478;

			// aapt resource value: 0x7f0c0267
			public const int text_view_2 = 2131493479;

			// aapt resource value: 0x7f0c0268
			public const int Timer = 2131493480;

			// aapt resource value: 0x7f0c0269
			public const int title_GarveRex = 2131493481;

			// aapt resource value: 0x7f0c026a
			public const int titleBarTextView = 2131493482;

			// aapt resource value: 0x7f0c026b
			public const int toolbar_title = 2131493483;

			// aapt resource value: 0x7f0c026c
			public const int toolbarText = 2131493484;

			// aapt resource value: 0x7f0c026d
			public const int track_name_edit = 2131493485;

			// aapt resource value: 0x7f0c026e
			public const int tvTitle = 2131493486;

			// aapt resource value: 0x7f0c026f
			public const int UnitText = 2131493487;

			// aapt resource value: 0x7f0c0270
			public const int user_details_age = 2131493488;

			// aapt resource value: 0x7f0c0271
			public const int user_details_height_cm = 2131493489;

			// aapt resource value: 0x7f0c0272
			public const int user_details_height_ft = 2131493490;

			// aapt resource value: 0x7f0c0273
			public const int user_details_height_in = 2131493491;

			// aapt resource value: 0x7f0c0274
			public const int user_details_imperial = 2131493492;

			// aapt resource value: 0x7f0c0275
			public const int user_details_metric = 2131493493;

			// aapt resource value: 0x7f0c0276
			public const int user_details_sex = 2131493494;

			// aapt resource value: 0x7f0c0277
			public const int user_details_weight = 2131493495;

			// aapt resource value: 0x7f0c0278
			public const int userDetailsTimeoutText = 2131493496;

			// aapt resource value: 0x7f0c0279
			public const int webviewToolbar = 2131493497;

			// aapt resource value: 0x7f0c027a
			public const int weeklyDistanceChart = 2131493498;

			// aapt resource value: 0x7f0c027b
			public const int whale = 2131493499;
		}

		public partial class Layout
		{
			// aapt resource value: 0x7f040089
			public const int addeditgeardialog = 2130968713;

			// aapt resource value: 0x7f04008a
			public const int choosegeardialog = 2130968714;

			// aapt resource value: 0x7f04008b
			public const int DiaryList = 2130968715;

			// aapt resource value: 0x7f04008c
			public const int diaryselectgearfragment = 2130968716;

			// aapt resource value: 0x7f04008d
			public const int FullScreenMapView = 2130968717;

			// aapt resource value: 0x7f04008e
			public const int FullStatsView = 2130968718;

			// aapt resource value: 0x7f04008f
			public const int Gear_Layout = 2130968719;

			// aapt resource value: 0x7f040090
			public const int gearfragment = 2130968720;

			// aapt resource value: 0x7f040091
			public const int gearlistitem = 2130968721;

			// aapt resource value: 0x7f040092
			public const int gearmenudialog = 2130968722;

			// aapt resource value: 0x7f040093
			public const int Help = 2130968723;

			// aapt resource value: 0x7f040094
			public const int home_feed_item = 2130968724;

			// aapt resource value: 0x7f040095
			public const int Home_Layout = 2130968725;

			// aapt resource value: 0x7f040096
			public const int interval_training_selection_view = 2130968726;

			// aapt resource value: 0x7f040097
			public const int interval_training_setup_view = 2130968727;

			// aapt resource value: 0x7f040098
			public const int IntervalRunView = 2130968728;

			// aapt resource value: 0x7f040099
			public const int IntervalsRowData = 2130968729;

			// aapt resource value: 0x7f04009a
			public const int IntervalsRowFooter = 2130968730;

			// aapt resource value: 0x7f04009b
			public const int IntervalsRowHeader = 2130968731;

			// aapt resource value: 0x7f04009c
			public const int listitem_interval_session = 2130968732;

			// aapt resource value: 0x7f04009d
			public const int listitem_section_head = 2130968733;

			// aapt resource value: 0x7f04009e
			public const int Log_Run_Layout = 2130968734;

			// aapt resource value: 0x7f04009f
			public const int Login = 2130968735;

			// aapt resource value: 0x7f0400a0
			public const int PacerSetup = 2130968736;

			// aapt resource value: 0x7f0400a1
			public const int pacersetupsplitsdialog = 2130968737;

			// aapt resource value: 0x7f0400a2
			public const int pausedialog = 2130968738;

			// aapt resource value: 0x7f0400a3
			public const int QuickHelpView = 2130968739;

			// aapt resource value: 0x7f0400a4
			public const int RunDetailAddOrUpdateNotesDialog = 2130968740;

			// aapt resource value: 0x7f0400a5
			public const int RunDetailAddOrUpdateTrackNameDialog = 2130968741;

			// aapt resource value: 0x7f0400a6
			public const int RunDetailView = 2130968742;

			// aapt resource value: 0x7f0400a7
			public const int settings_toolbar = 2130968743;

			// aapt resource value: 0x7f0400a8
			public const int StandardRunview = 2130968744;

			// aapt resource value: 0x7f0400a9
			public const int statsfragment = 2130968745;

			// aapt resource value: 0x7f0400aa
			public const int TrainingRunDetailBullet = 2130968746;

			// aapt resource value: 0x7f0400ab
			public const int userdetails_choice = 2130968747;

			// aapt resource value: 0x7f0400ac
			public const int userdetailsdialog = 2130968748;

			// aapt resource value: 0x7f0400ad
			public const int view_battery_saver = 2130968749;

			// aapt resource value: 0x7f0400ae
			public const int view_main = 2130968750;

			// aapt resource value: 0x7f0400af
			public const int view_pacer_run = 2130968751;
		}

		public partial class Menu
		{
			// aapt resource value: 0x7f100007
			public const int DiaryViewMenu = 2131755015;

			// aapt resource value: 0x7f100008
			public const int editDeleteActions = 2131755016;

			// aapt resource value: 0x7f100009
			public const int gear_context_menu = 2131755017;

			// aapt resource value: 0x7f10000a
			public const int pacer_setup = 2131755018;

			// aapt resource value: 0x7f10000b
			public const int principal = 2131755019;

			// aapt resource value: 0x7f10000c
			public const int saveCloseActions = 2131755020;
		}

		public partial class String
		{
			// aapt resource value: 0x7f0900b4
			public const int add_notes = 2131296436;

			// aapt resource value: 0x7f0900b5
			public const int age = 2131296437;

			// aapt resource value: 0x7f0900b6
			public const int auto_pause = 2131296438;

			// aapt resource value: 0x7f0900b7
			public const int auto_resume = 2131296439;

			// aapt resource value: 0x7f0900b8
			public const int backup = 2131296440;

			// aapt resource value: 0x7f0900b9
			public const int bpm = 2131296441;

			// aapt resource value: 0x7f0900ba
			public const int change_track_name = 2131296442;

			// aapt resource value: 0x7f0900bb
			public const int custom = 2131296443;

			// aapt resource value: 0x7f0900bc
			public const int default_gear = 2131296444;

			// aapt resource value: 0x7f0900bd
			public const int detailed_stats = 2131296445;

			// aapt resource value: 0x7f0900be
			public const int dialog_action_negative = 2131296446;

			// aapt resource value: 0x7f0900bf
			public const int dialog_action_positive = 2131296447;

			// aapt resource value: 0x7f0900c0
			public const int dialog_text_locationsettings = 2131296448;

			// aapt resource value: 0x7f0900c1
			public const int dialog_title_locationsettings = 2131296449;

			// aapt resource value: 0x7f0900c2
			public const int diary_empty = 2131296450;

			// aapt resource value: 0x7f0900c3
			public const int discard = 2131296451;

			// aapt resource value: 0x7f0900c4
			public const int edit = 2131296452;

			// aapt resource value: 0x7f0900c5
			public const int exclude_records = 2131296453;

			// aapt resource value: 0x7f0900c6
			public const int export_gpx = 2131296454;

			// aapt resource value: 0x7f0900c7
			public const int faster = 2131296455;

			// aapt resource value: 0x7f0900c8
			public const int faster_than_record = 2131296456;

			// aapt resource value: 0x7f0900c9
			public const int fastest = 2131296457;

			// aapt resource value: 0x7f0900ca
			public const int food = 2131296458;

			// aapt resource value: 0x7f0900cb
			public const int full_screen = 2131296459;

			// aapt resource value: 0x7f0900cc
			public const int general = 2131296460;

			// aapt resource value: 0x7f0900cd
			public const int gpx_email = 2131296461;

			// aapt resource value: 0x7f0900ce
			public const int heart_rate = 2131296462;

			// aapt resource value: 0x7f0900cf
			public const int heart_rate_monitor = 2131296463;

			// aapt resource value: 0x7f0900d0
			public const int height = 2131296464;

			// aapt resource value: 0x7f0900d1
			public const int height_cm = 2131296465;

			// aapt resource value: 0x7f0900d2
			public const int height_ft = 2131296466;

			// aapt resource value: 0x7f0900d3
			public const int height_in = 2131296467;

			// aapt resource value: 0x7f0900d4
			public const int help = 2131296468;

			// aapt resource value: 0x7f0900d5
			public const int help_text = 2131296469;

			// aapt resource value: 0x7f0900d6
			public const int include_records = 2131296470;

			// aapt resource value: 0x7f0900d7
			public const int interval = 2131296471;

			// aapt resource value: 0x7f0900d8
			public const int intervals = 2131296472;

			// aapt resource value: 0x7f0900d9
			public const int log_run = 2131296473;

			// aapt resource value: 0x7f0900da
			public const int login = 2131296474;

			// aapt resource value: 0x7f0900db
			public const int logout = 2131296475;

			// aapt resource value: 0x7f0900dc
			public const int max_heart_rate = 2131296476;

			// aapt resource value: 0x7f0900dd
			public const int month = 2131296477;

			// aapt resource value: 0x7f0900de
			public const int more = 2131296478;

			// aapt resource value: 0x7f0900df
			public const int my_pace = 2131296479;

			// aapt resource value: 0x7f0900e0
			public const int my_profile = 2131296480;

			// aapt resource value: 0x7f0900e1
			public const int negative_splits = 2131296481;

			// aapt resource value: 0x7f09010e
			public const int new_run_layout = 2131296526;

			// aapt resource value: 0x7f0900e2
			public const int no_gear = 2131296482;

			// aapt resource value: 0x7f0900e3
			public const int other = 2131296483;

			// aapt resource value: 0x7f0900e4
			public const int pacer = 2131296484;

			// aapt resource value: 0x7f0900e5
			public const int paused = 2131296485;

			// aapt resource value: 0x7f0900e6
			public const int quick_help_interval = 2131296486;

			// aapt resource value: 0x7f0900e7
			public const int quick_help_standard = 2131296487;

			// aapt resource value: 0x7f0900e8
			public const int rate = 2131296488;

			// aapt resource value: 0x7f0900e9
			public const int resting_heart_rate = 2131296489;

			// aapt resource value: 0x7f0900ea
			public const int resume = 2131296490;

			// aapt resource value: 0x7f0900eb
			public const int retry = 2131296491;

			// aapt resource value: 0x7f0900ec
			public const int run = 2131296492;

			// aapt resource value: 0x7f0900ed
			public const int save = 2131296493;

			// aapt resource value: 0x7f0900ee
			public const int score = 2131296494;

			// aapt resource value: 0x7f0900ef
			public const int select_gear = 2131296495;

			// aapt resource value: 0x7f0900f0
			public const int settings = 2131296496;

			// aapt resource value: 0x7f0900f1
			public const int sex = 2131296497;

			// aapt resource value: 0x7f0900f2
			public const int sex_title = 2131296498;

			// aapt resource value: 0x7f0900f3
			public const int share = 2131296499;

			// aapt resource value: 0x7f0900f4
			public const int shoes = 2131296500;

			// aapt resource value: 0x7f0900f5
			public const int skip = 2131296501;

			// aapt resource value: 0x7f0900f6
			public const int slower = 2131296502;

			// aapt resource value: 0x7f0900f7
			public const int slowest = 2131296503;

			// aapt resource value: 0x7f0900f8
			public const int splits = 2131296504;

			// aapt resource value: 0x7f0900f9
			public const int submit = 2131296505;

			// aapt resource value: 0x7f0900fa
			public const int surrender = 2131296506;

			// aapt resource value: 0x7f0900fb
			public const int sync = 2131296507;

			// aapt resource value: 0x7f0900fc
			public const int syncing = 2131296508;

			// aapt resource value: 0x7f0900fd
			public const int total = 2131296509;

			// aapt resource value: 0x7f0900fe
			public const int unreliable_gps = 2131296510;

			// aapt resource value: 0x7f0900ff
			public const int user_details_intro = 2131296511;

			// aapt resource value: 0x7f090100
			public const int voice_average_pace = 2131296512;

			// aapt resource value: 0x7f090101
			public const int voice_heart_rate_zone = 2131296513;

			// aapt resource value: 0x7f090102
			public const int voice_intervals = 2131296514;

			// aapt resource value: 0x7f090103
			public const int voice_periodic = 2131296515;

			// aapt resource value: 0x7f090104
			public const int voice_splits = 2131296516;

			// aapt resource value: 0x7f090105
			public const int voice_warnings = 2131296517;

			// aapt resource value: 0x7f090106
			public const int walking_speed = 2131296518;

			// aapt resource value: 0x7f090107
			public const int weight = 2131296519;

			// aapt resource value: 0x7f090108
			public const int year = 2131296520;

			// aapt resource value: 0x7f090109
			public const int zone_hard = 2131296521;

			// aapt resource value: 0x7f09010a
			public const int zone_light = 2131296522;

			// aapt resource value: 0x7f09010b
			public const int zone_moderate = 2131296523;

			// aapt resource value: 0x7f09010c
			public const int zone_recovery = 2131296524;

			// aapt resource value: 0x7f09010d
			public const int zone_speed = 2131296525;
		}

		public partial class Style
		{
			// aapt resource value: 0x7f0d0000
			public const int AppTheme_MarkerText = 2131558400;

			// aapt resource value: 0x7f0d0001
			public const int DistanceColored = 2131558401;

			// aapt resource value: 0x7f0d0002
			public const int MainTheme = 2131558402;

			// aapt resource value: 0x7f0d0003
			public const int MainTheme_Settings = 2131558403;

			// aapt resource value: 0x7f0d0004
			public const int MainTheme_SplashScreen = 2131558404;

			// aapt resource value: 0x7f0d01af
			public const int MyAlertDialogStyle = 2131558831;
		}

		public partial class Xml
		{
			// aapt resource value: 0x7f060005
			public const int pref_data_sync = 2131099653;

			// aapt resource value: 0x7f060006
			public const int quicksettings_intervalpacer = 2131099654;

			// aapt resource value: 0x7f060007
			public const int settings = 2131099655;

			// aapt resource value: 0x7f060008
			public const int userdetails_settings = 2131099656;
		}
	}
}
#pragma warning restore 1591
