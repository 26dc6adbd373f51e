#pragma warning disable 1591

namespace GarveRex.Droid
{
	public partial class Resource
	{
		public partial class Id
		{
			public const int MvvmCrossTagId = 2131492875;
			public const int MvxBindingTagUnique = 2131492876;
			public const int Toolbar = 2131493086;
			public const int action0 = 2131493186;
			public const int action_bar = 2131492988;
			public const int action_bar_activity_content = 2131492865;
			public const int action_bar_container = 2131492987;
			public const int action_bar_root = 2131492983;
			public const int action_bar_spinner = 2131492866;
			public const int action_bar_subtitle = 2131492956;
			public const int action_bar_title = 2131492955;
			public const int action_context_bar = 2131492989;
			public const int action_divider = 2131493190;
			public const int action_menu_divider = 2131492867;
			public const int action_menu_presenter = 2131492868;
			public const int action_mode_bar = 2131492985;
			public const int action_mode_bar_stub = 2131492984;
			public const int action_mode_close_button = 2131492957;
			public const int activity_chooser_view_content = 2131492958;
			public const int add = 2131492900;
			public const int add_gear_title = 2131493109;
			public const int adjust_height = 2131492884;
			public const int adjust_width = 2131492885;
			public const int alertTitle = 2131492970;
			public const int all = 2131492935;
			public const int always = 2131492910;
			public const int amu_text = 2131492877;
			public const int auto = 2131492889;
			public const int automatic = 2131492948;
			public const int average_hr_Frame = 2131493090;
			public const int axisLayout = 2131493015;
			public const int backspace = 2131493253;
			public const int beginning = 2131492907;
			public const int bottom = 2131492915;
			public const int bottom_labels = 2131493227;
			public const int box_count = 2131492945;
			public const int bulletNodeViewGroup = 2131493005;
			public const int bulletNotesLayout = 2131493062;
			public const int bulletText = 2131493006;
			public const int button = 2131492946;
			public const int buttonPanel = 2131492965;
			public const int cancel_action = 2131493187;
			public const int cancel_button = 2131493026;
			public const int center = 2131492922;
			public const int center_horizontal = 2131492923;
			public const int center_vertical = 2131492924;
			public const int chartAreaLayout = 2131493009;
			public const int chartTitle = 2131493008;
			public const int checkbox = 2131492979;
			public const int chronometer = 2131493193;
			public const int clear = 2131493254;
			public const int clip_horizontal = 2131492931;
			public const int clip_vertical = 2131492932;
			public const int collapseActionView = 2131492911;
			public const int com_facebook_body_frame = 2131493028;
			public const int com_facebook_button_xout = 2131493030;
			public const int com_facebook_device_auth_instructions = 2131493025;
			public const int com_facebook_fragment_container = 2131493022;
			public const int com_facebook_login_activity_progress_bar = 2131493027;
			public const int com_facebook_tooltip_bubble_view_bottom_pointer = 2131493032;
			public const int com_facebook_tooltip_bubble_view_text_body = 2131493031;
			public const int com_facebook_tooltip_bubble_view_top_pointer = 2131493029;
			public const int confirmation_code = 2131493023;
			public const int content = 2131493228;
			public const int contentPanel = 2131492971;
			public const int content_wrapper = 2131493235;
			public const int cumulativeGainText = 2131493072;
			public const int custom = 2131492977;
			public const int customPanel = 2131492976;
			public const int dark = 2131492890;
			public const int dataMarkerLayout = 2131493013;
			public const int decor_content_parent = 2131492986;
			public const int default_activity_button = 2131492961;
			public const int delete_menu_item = 2131493280;
			public const int design_bottom_sheet = 2131493034;
			public const int design_menu_item_action_area = 2131493041;
			public const int design_menu_item_action_area_stub = 2131493040;
			public const int design_menu_item_text = 2131493039;
			public const int design_navigation_view = 2131493038;
			public const int diaryToolbar = 2131493053;
			public const int diary_export_gpx = 2131493285;
			public const int diary_gear_select_list = 2131493080;
			public const int diary_list_menu_delete = 2131493290;
			public const int diary_list_menu_export = 2131493289;
			public const int diary_list_recycler_view = 2131493082;
			public const int diary_list_run_duration = 2131493163;
			public const int diary_list_run_trackname = 2131493164;
			public const int diary_list_run_type_image = 2131493165;
			public const int diary_menu_delete = 2131493288;
			public const int diary_menu_edit_gear = 2131493284;
			public const int diary_menu_exclude_records = 2131493286;
			public const int diary_menu_include_records = 2131493287;
			public const int diary_menu_name = 2131493282;
			public const int diary_menu_note = 2131493283;
			public const int diary_menu_share = 2131493281;
			public const int diary_select_gear_checkbox = 2131493079;
			public const int diary_select_gear_item_image = 2131493076;
			public const int diary_select_gear_item_mileage_text = 2131493078;
			public const int diary_select_gear_item_name_text = 2131493077;
			public const int diary_temperature_icon = 2131493061;
			public const int diary_trackname = 2131493055;
			public const int diary_unreliable_icon = 2131493056;
			public const int diary_weather_icon = 2131493059;
			public const int diary_weather_text = 2131493060;
			public const int disableHome = 2131492894;
			public const int displayRow = 2131493245;
			public const int display_always = 2131492949;
			public const int dont_login_button = 2131493175;
			public const int down = 2131492954;
			public const int duration = 2131493246;
			public const int edit_gear_default_switch = 2131493097;
			public const int edit_gear_image = 2131493094;
			public const int edit_gear_mileage_text = 2131493096;
			public const int edit_gear_name_text = 2131493095;
			public const int edit_query = 2131492990;
			public const int elevationFrame = 2131493071;
			public const int end = 2131492908;
			public const int end_padder = 2131493198;
			public const int enterAlways = 2131492917;
			public const int enterAlwaysCollapsed = 2131492918;
			public const int exitUntilCollapsed = 2131492919;
			public const int expand_activities_button = 2131492959;
			public const int expanded_menu = 2131492978;
			public const int fab_label = 2131492878;
			public const int fab_menu = 2131493180;
			public const int fastestDistancesGroup1 = 2131493064;
			public const int fastestDistancesGroup2 = 2131493065;
			public const int fastestDistancesMap = 2131493063;
			public const int fill = 2131492933;
			public const int fill_horizontal = 2131492934;
			public const int fill_vertical = 2131492925;
			public const int @fixed = 2131492937;
			public const int full_stats_toolbar = 2131493087;
			public const int gear_add_image = 2131493107;
			public const int gear_add_text = 2131493108;
			public const int gear_choice_hrm_image = 2131493100;
			public const int gear_choice_hrm_text = 2131493101;
			public const int gear_choice_other_image = 2131493102;
			public const int gear_choice_other_text = 2131493103;
			public const int gear_choice_shoes_image = 2131493098;
			public const int gear_choice_shoes_text = 2131493099;
			public const int gear_item_image = 2131493104;
			public const int gear_item_mileage_text = 2131493106;
			public const int gear_item_name_text = 2131493105;
			public const int gear_menu_delete_image = 2131493121;
			public const int gear_menu_delete_text = 2131493122;
			public const int gear_menu_edit_image = 2131493119;
			public const int gear_menu_edit_text = 2131493120;
			public const int gear_menu_share_image = 2131493117;
			public const int gear_menu_share_text = 2131493118;
			public const int gear_recycler_view = 2131493116;
			public const int gridLineLayout = 2131493010;
			public const int gridLinesLayout = 2131493229;
			public const int heartrateOrCalories = 2131493057;
			public const int heartrateOrCaloriesLabel = 2131493058;
			public const int hhmm = 2131492939;
			public const int hhmmss = 2131492940;
			public const int home = 2131492869;
			public const int homeAsUp = 2131492895;
			public const int home_feed_full_width_expander = 2131493128;
			public const int home_feed_full_width_left_button = 2131493126;
			public const int home_feed_full_width_message = 2131493125;
			public const int home_feed_full_width_right_button = 2131493127;
			public const int home_feed_full_width_title = 2131493124;
			public const int home_feed_left_card_title = 2131493129;
			public const int home_feed_recycler_view = 2131493130;
			public const int hour_picker = 2131493083;
			public const int hours = 2131493247;
			public const int hoursLabel = 2131493248;
			public const int hrLegendSquare = 2131493070;
			public const int hybrid = 2131492879;
			public const int icon = 2131492963;
			public const int iconView = 2131493020;
			public const int icon_frame = 2131493214;
			public const int icon_only = 2131492886;
			public const int ifRoom = 2131492912;
			public const int image = 2131492960;
			public const int info = 2131493197;
			public const int inline = 2131492947;
			public const int input = 2131493043;
			public const int intervalHeaderHrColumn = 2131493046;
			public const int intervalHeaderPaceUnit = 2131493045;
			public const int intervalHeaderTargetUnit = 2131493044;
			public const int intervalHr = 2131493051;
			public const int intervalIntensity = 2131493047;
			public const int intervalPace = 2131493050;
			public const int intervalProgressIndicator = 2131493139;
			public const int intervalRunDistance = 2131493142;
			public const int intervalRunTime = 2131493141;
			public const int intervalScore = 2131493052;
			public const int intervalTarget = 2131493049;
			public const int intervalType = 2131493048;
			public const int interval_background_container = 2131493131;
			public const int interval_menu_delete = 2131493292;
			public const int interval_menu_edit = 2131493291;
			public const int interval_selection_toolbar = 2131493144;
			public const int interval_session_interval_bar = 2131493133;
			public const int interval_session_title = 2131493132;
			public const int interval_setup_add_button = 2131493134;
			public const int interval_setup_choose_interval_type = 2131493155;
			public const int interval_setup_distance_button = 2131493157;
			public const int interval_setup_intervals_layout = 2131493153;
			public const int interval_setup_menu_save = 2131493293;
			public const int interval_setup_name = 2131493148;
			public const int interval_setup_number_of_intervals = 2131493151;
			public const int interval_setup_number_of_intervals_label = 2131493150;
			public const int interval_setup_number_of_intervals_layout = 2131493149;
			public const int interval_setup_pace = 2131493160;
			public const int interval_setup_pace_label = 2131493159;
			public const int interval_setup_pace_slider = 2131493161;
			public const int interval_setup_remove_button = 2131493152;
			public const int interval_setup_save_start_button = 2131493162;
			public const int interval_setup_selected_interval_indicator = 2131493154;
			public const int interval_setup_time_button = 2131493158;
			public const int interval_setup_toolbar = 2131493147;
			public const int interval_setup_type_buttons_layout = 2131493156;
			public const int intervalsLayout = 2131493138;
			public const int intervalsTableRootLayout = 2131493075;
			public const int intervals_add_fab = 2131493146;
			public const int intervals_fab = 2131493182;
			public const int intervals_list_view = 2131493145;
			public const int item_touch_helper_previous_elevation = 2131492864;
			public const int label = 2131493021;
			public const int large = 2131492951;
			public const int left = 2131492926;
			public const int legendHeader = 2131493017;
			public const int legendItemsLayout = 2131493019;
			public const int legendScrollView = 2131493018;
			public const int legendViewGroup = 2131493016;
			public const int light = 2131492891;
			public const int line1 = 2131493191;
			public const int line3 = 2131493195;
			public const int list = 2131493216;
			public const int listMode = 2131492892;
			public const int list_item = 2131492962;
			public const int log_run_date = 2131493169;
			public const int log_run_distance_note_text = 2131493173;
			public const int log_run_distance_text = 2131493171;
			public const int log_run_duration = 2131493172;
			public const int log_run_fab = 2131493181;
			public const int log_run_invisible_view = 2131493168;
			public const int log_run_time = 2131493170;
			public const int log_run_toolbar = 2131493166;
			public const int log_run_track_text = 2131493167;
			public const int login_button = 2131493176;
			public const int login_buttons_layout = 2131493174;
			public const int mainToolbar = 2131493177;
			public const int main_menu_help = 2131493295;
			public const int main_menu_login = 2131493299;
			public const int main_menu_logout = 2131493298;
			public const int main_menu_rate = 2131493297;
			public const int main_menu_settings = 2131493294;
			public const int main_menu_support = 2131493296;
			public const int map = 2131493054;
			public const int marquee = 2131492953;
			public const int media_actions = 2131493189;
			public const int messenger_send_button = 2131493185;
			public const int middle = 2131492909;
			public const int mini = 2131492936;
			public const int minute_picker = 2131493084;
			public const int minutes = 2131493249;
			public const int minutesLabel = 2131493250;
			public const int minutes_trained_Frame = 2131493089;
			public const int mmss = 2131492941;
			public const int multiply = 2131492901;
			public const int my_details_description = 2131493274;
			public const int my_details_gender_age = 2131493275;
			public const int my_details_imperial = 2131493277;
			public const int my_details_metric = 2131493276;
			public const int my_details_title = 2131493272;
			public const int my_details_title_divider = 2131493273;
			public const int navigation_header_container = 2131493037;
			public const int never = 2131492913;
			public const int never_display = 2131492950;
			public const int new_gear_cancel_button = 2131493115;
			public const int new_gear_default_switch = 2131493113;
			public const int new_gear_image = 2131493110;
			public const int new_gear_mileage_text = 2131493112;
			public const int new_gear_name_text = 2131493111;
			public const int new_gear_save_button = 2131493114;
			public const int none = 2131492880;
			public const int normal = 2131492881;
			public const int numPad = 2131493256;
			public const int numPad0 = 2131493267;
			public const int numPad00 = 2131493268;
			public const int numPad1 = 2131493257;
			public const int numPad2 = 2131493258;
			public const int numPad3 = 2131493259;
			public const int numPad4 = 2131493260;
			public const int numPad5 = 2131493261;
			public const int numPad6 = 2131493262;
			public const int numPad7 = 2131493263;
			public const int numPad8 = 2131493264;
			public const int numPad9 = 2131493265;
			public const int numPadMeasure = 2131493266;
			public const int open_graph = 2131492942;
			public const int paceFrame = 2131493067;
			public const int paceGraphTitle = 2131493066;
			public const int paceLegendItem = 2131493069;
			public const int paceLegendSquare = 2131493068;
			public const int pacer_fab = 2131493183;
			public const int pacer_setup_distance = 2131493201;
			public const int pacer_setup_distance_bar = 2131493202;
			public const int pacer_setup_distance_label = 2131493200;
			public const int pacer_setup_negative_splits = 2131493205;
			public const int pacer_setup_split_header_number = 2131493207;
			public const int pacer_setup_split_last_try = 2131493211;
			public const int pacer_setup_split_number = 2131493208;
			public const int pacer_setup_split_time = 2131493210;
			public const int pacer_setup_split_total = 2131493209;
			public const int pacer_setup_splits = 2131493300;
			public const int pacer_setup_start_fab = 2131493206;
			public const int pacer_setup_time_label = 2131493203;
			public const int pacer_setup_time_text = 2131493204;
			public const int pacer_setup_toolbar = 2131493199;
			public const int page = 2131492943;
			public const int parallax = 2131492929;
			public const int parentPanel = 2131492967;
			public const int pause_screen_live_tracking_button = 2131493213;
			public const int pause_title = 2131493212;
			public const int pin = 2131492930;
			public const int progressBar = 2131493137;
			public const int progress_bar = 2131493024;
			public const int progress_circular = 2131492870;
			public const int progress_horizontal = 2131492871;
			public const int quick_help_toolbar = 2131493123;
			public const int quick_settings_fab = 2131493140;
			public const int quick_settings_map_style_spinner = 2131493222;
			public const int quick_settings_map_style_text = 2131493221;
			public const int quick_settings_start_stop_pause_switch = 2131493225;
			public const int quick_settings_toolbar = 2131493218;
			public const int quick_settings_units_spinner = 2131493220;
			public const int quick_settings_units_text = 2131493219;
			public const int quick_settings_voice_notifications_spinner = 2131493224;
			public const int quick_settings_voice_notifications_text = 2131493223;
			public const int radio = 2131492981;
			public const int refresh_layout = 2131493081;
			public const int right = 2131492927;
			public const int rootLayout = 2131493007;
			public const int runScreenHrDisplay = 2131493143;
			public const int runScreenPace = 2131493136;
			public const int runScreenSplit = 2131493135;
			public const int satellite = 2131492882;
			public const int screen = 2131492902;
			public const int scroll = 2131492920;
			public const int scrollIndicatorDown = 2131492975;
			public const int scrollIndicatorUp = 2131492972;
			public const int scrollView = 2131492973;
			public const int scrollable = 2131492938;
			public const int search_badge = 2131492992;
			public const int search_bar = 2131492991;
			public const int search_button = 2131492993;
			public const int search_close_btn = 2131492998;
			public const int search_edit_frame = 2131492994;
			public const int search_go_btn = 2131493000;
			public const int search_mag_icon = 2131492995;
			public const int search_plate = 2131492996;
			public const int search_src_text = 2131492997;
			public const int search_voice_btn = 2131493001;
			public const int second_picker = 2131493085;
			public const int seconds = 2131493251;
			public const int secondsLabel = 2131493252;
			public const int select_dialog_listview = 2131493002;
			public const int separator = 2131493255;
			public const int seriesLayout = 2131493012;
			public const int settings_height_feet_edit_text = 2131493231;
			public const int settings_height_inches_edit_text = 2131493232;
			public const int settings_height_metric_edit_text = 2131493233;
			public const int shortcut = 2131492980;
			public const int showCustom = 2131492896;
			public const int showHome = 2131492897;
			public const int showTitle = 2131492898;
			public const int small = 2131492952;
			public const int snackbar_action = 2131493036;
			public const int snackbar_text = 2131493035;
			public const int snap = 2131492921;
			public const int spacer = 2131492966;
			public const int spinner = 2131493215;
			public const int splitHeaderHrColumn = 2131493239;
			public const int splitHeaderPaceUnit = 2131493237;
			public const int splitHeaderSpeedUnit = 2131493238;
			public const int splitHr = 2131493244;
			public const int splitNumber = 2131493240;
			public const int splitPace = 2131493242;
			public const int splitRootLayout = 2131493236;
			public const int splitSpeed = 2131493243;
			public const int splitTabLayout = 2131493073;
			public const int splitTime = 2131493241;
			public const int split_action_bar = 2131492872;
			public const int splitsViewPager = 2131493074;
			public const int src_atop = 2131492903;
			public const int src_in = 2131492904;
			public const int src_over = 2131492905;
			public const int standard = 2131492887;
			public const int start = 2131492928;
			public const int stats_track_record_name = 2131493091;
			public const int stats_track_record_orientation_image = 2131493093;
			public const int stats_track_record_time = 2131493092;
			public const int status_bar_latest_event_content = 2131493188;
			public const int stripLinesLayout = 2131493011;
			public const int submenuarrow = 2131492982;
			public const int submit_area = 2131492999;
			public const int switchWidget = 2131493217;
			public const int tabImage = 2131493270;
			public const int tabMode = 2131492893;
			public const int technicalIndicatorLayout = 2131493014;
			public const int terrain = 2131492883;
			public const int text = 2131493196;
			public const int text2 = 2131493194;
			public const int textSpacerNoButtons = 2131492974;
			public const int text_input_password_toggle = 2131493042;
			public const int thumbLayout = 2131493230;
			public const int time = 2131493192;
			public const int timeDurationInput = 2131493269;
			public const int title = 2131492964;
			public const int title_template = 2131492969;
			public const int toolbar = 2131493234;
			public const int toolbarTitle = 2131493271;
			public const int top = 2131492916;
			public const int topPanel = 2131492968;
			public const int top_labels = 2131493226;
			public const int touch_outside = 2131493033;
			public const int unknown = 2131492944;
			public const int up = 2131492873;
			public const int useLogo = 2131492899;
			public const int user_details_cancel = 2131493278;
			public const int user_details_submit = 2131493279;
			public const int viewPager = 2131493179;
			public const int viewPagerIndicator = 2131493178;
			public const int view_offset_helper = 2131492874;
			public const int webview = 2131493004;
			public const int weekly_distances_Frame = 2131493088;
			public const int white_overlay_view = 2131493184;
			public const int wide = 2131492888;
			public const int window = 2131493003;
			public const int withText = 2131492914;
			public const int wrap_content = 2131492906;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {}
		}
		
		public partial class Integer
		{
			public const int abc_config_activityDefaultDur = 2131230721;
			public const int abc_config_activityShortDur = 2131230722;
			public const int app_bar_elevation_anim_duration = 2131230726;
			public const int bottom_sheet_slide_duration = 2131230727;
			public const int cancel_button_image_alpha = 2131230723;
			public const int design_snackbar_text_max_lines = 2131230725;
			public const int google_play_services_version = 2131230720;
			public const int status_bar_notification_info_maxnum = 2131230724;
			
			static Integer()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {}
		}
		
		public partial class Layout
		{
			public const int abc_action_bar_title_item = 2130968576;
			public const int abc_action_bar_up_container = 2130968577;
			public const int abc_action_bar_view_list_nav_layout = 2130968578;
			public const int abc_action_menu_item_layout = 2130968579;
			public const int abc_action_menu_layout = 2130968580;
			public const int abc_action_mode_bar = 2130968581;
			public const int abc_action_mode_close_item_material = 2130968582;
			public const int abc_activity_chooser_view = 2130968583;
			public const int abc_activity_chooser_view_list_item = 2130968584;
			public const int abc_alert_dialog_button_bar_material = 2130968585;
			public const int abc_alert_dialog_material = 2130968586;
			public const int abc_dialog_title_material = 2130968587;
			public const int abc_expanded_menu_layout = 2130968588;
			public const int abc_list_menu_item_checkbox = 2130968589;
			public const int abc_list_menu_item_icon = 2130968590;
			public const int abc_list_menu_item_layout = 2130968591;
			public const int abc_list_menu_item_radio = 2130968592;
			public const int abc_popup_menu_header_item_layout = 2130968593;
			public const int abc_popup_menu_item_layout = 2130968594;
			public const int abc_screen_content_include = 2130968595;
			public const int abc_screen_simple = 2130968596;
			public const int abc_screen_simple_overlay_action_mode = 2130968597;
			public const int abc_screen_toolbar = 2130968598;
			public const int abc_search_dropdown_item_icons_2line = 2130968599;
			public const int abc_search_view = 2130968600;
			public const int abc_select_dialog_material = 2130968601;
			public const int amu_info_window = 2130968602;
			public const int amu_text_bubble = 2130968603;
			public const int amu_webview = 2130968604;
			public const int battery_saving_run_layout = 2130968605;
			public const int bullet_note_layout = 2130968606;
			public const int chart_layout = 2130968607;
			public const int chart_legend = 2130968608;
			public const int chart_legend_item = 2130968609;
			public const int com_facebook_activity_layout = 2130968610;
			public const int com_facebook_device_auth_dialog_fragment = 2130968611;
			public const int com_facebook_login_fragment = 2130968612;
			public const int com_facebook_tooltip_bubble = 2130968613;
			public const int design_bottom_sheet_dialog = 2130968614;
			public const int design_layout_snackbar = 2130968615;
			public const int design_layout_snackbar_include = 2130968616;
			public const int design_layout_tab_icon = 2130968617;
			public const int design_layout_tab_text = 2130968618;
			public const int design_menu_item_action_area = 2130968619;
			public const int design_navigation_item = 2130968620;
			public const int design_navigation_item_header = 2130968621;
			public const int design_navigation_item_separator = 2130968622;
			public const int design_navigation_item_subheader = 2130968623;
			public const int design_navigation_menu = 2130968624;
			public const int design_navigation_menu_item = 2130968625;
			public const int design_text_input_password_icon = 2130968626;
			public const int diary_edit_notes_layout = 2130968627;
			public const int diary_edit_track_name_layout = 2130968628;
			public const int diary_interval_table_header_layout = 2130968629;
			public const int diary_interval_table_legend_layout = 2130968630;
			public const int diary_interval_table_row_item = 2130968631;
			public const int diary_layout = 2130968632;
			public const int diary_select_gear_item_template = 2130968633;
			public const int diary_select_gear_layout = 2130968634;
			public const int diary_tab_layout = 2130968635;
			public const int duration_picker_layout = 2130968636;
			public const int full_screen_map_layout = 2130968637;
			public const int full_stats_layout = 2130968638;
			public const int full_stats_record_item_template = 2130968639;
			public const int full_stats_track_record_item_template = 2130968640;
			public const int gear_add_edit_layout = 2130968641;
			public const int gear_choose_type_layout = 2130968642;
			public const int gear_item_template = 2130968643;
			public const int gear_layout = 2130968644;
			public const int gear_menu_popup = 2130968645;
			public const int help_layout = 2130968646;
			public const int home_feed_full_width_layout = 2130968647;
			public const int home_feed_two_half_width_layout = 2130968648;
			public const int home_tab_layout = 2130968649;
			public const int interval_bar_item_template = 2130968650;
			public const int interval_list_group_item_template = 2130968651;
			public const int interval_list_item_template = 2130968652;
			public const int interval_run_layout = 2130968653;
			public const int interval_selection_layout = 2130968654;
			public const int interval_setup_layout = 2130968655;
			public const int listitem_run = 2130968656;
			public const int listitem_rungroup = 2130968657;
			public const int log_run_layout = 2130968658;
			public const int login_layout = 2130968659;
			public const int main_layout = 2130968660;
			public const int messenger_button_send_blue_large = 2130968661;
			public const int messenger_button_send_blue_round = 2130968662;
			public const int messenger_button_send_blue_small = 2130968663;
			public const int messenger_button_send_white_large = 2130968664;
			public const int messenger_button_send_white_round = 2130968665;
			public const int messenger_button_send_white_small = 2130968666;
			public const int notification_media_action = 2130968667;
			public const int notification_media_cancel_action = 2130968668;
			public const int notification_template_big_media = 2130968669;
			public const int notification_template_big_media_narrow = 2130968670;
			public const int notification_template_lines = 2130968671;
			public const int notification_template_media = 2130968672;
			public const int notification_template_part_chronometer = 2130968673;
			public const int notification_template_part_time = 2130968674;
			public const int pacer_run_layout = 2130968675;
			public const int pacer_setup_layout = 2130968676;
			public const int pacer_setup_splits_header = 2130968677;
			public const int pacer_setup_splits_item_template = 2130968678;
			public const int pacer_setup_splits_layout = 2130968679;
			public const int pause_run_layout = 2130968680;
			public const int preference = 2130968681;
			public const int preference_category = 2130968682;
			public const int preference_dialog_edittext = 2130968683;
			public const int preference_dropdown = 2130968684;
			public const int preference_information = 2130968685;
			public const int preference_list_fragment = 2130968686;
			public const int preference_recyclerview = 2130968687;
			public const int preference_widget_checkbox = 2130968688;
			public const int preference_widget_switch_compat = 2130968689;
			public const int quick_help_layout = 2130968690;
			public const int quick_settings_layout = 2130968691;
			public const int range_navigator_layout = 2130968692;
			public const int select_dialog_item_material = 2130968693;
			public const int select_dialog_multichoice_material = 2130968694;
			public const int select_dialog_singlechoice_material = 2130968695;
			public const int settings_height_imperial_layout = 2130968696;
			public const int settings_height_metric_layout = 2130968697;
			public const int settings_layout = 2130968698;
			public const int split_tab_layout = 2130968699;
			public const int split_table_header_layout = 2130968700;
			public const int split_table_legend_layout = 2130968701;
			public const int split_table_row_item = 2130968702;
			public const int standard_run_layout = 2130968703;
			public const int stats_layout = 2130968704;
			public const int support_simple_spinner_dropdown_item = 2130968705;
			public const int time_duration_picker = 2130968706;
			public const int time_duration_picker_dialog = 2130968707;
			public const int title_bar_layout = 2130968708;
			public const int toolbar = 2130968709;
			public const int toolbar_main_page = 2130968710;
			public const int user_details_layout = 2130968711;
			public const int user_details_submit_cancel_layout = 2130968712;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {}
		}
		
		public partial class Menu
		{
			public const int delete_menu = 2131755008;
			public const int diary_entry_menu = 2131755009;
			public const int diary_list_menu = 2131755010;
			public const int interval_screen_menu = 2131755011;
			public const int interval_setup_menu = 2131755012;
			public const int main_menu = 2131755013;
			public const int pacer_setup_menu = 2131755014;
			
			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {}
		}
		
		public partial class Mipmap
		{
			public const int ic_launcher = 2130903040;
			
			static Mipmap()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {}
		}
		
		public partial class Raw
		{
			public const int amu_ballon_gx_prefix = 2131165184;
			public const int amu_basic_folder = 2131165185;
			public const int amu_basic_placemark = 2131165186;
			public const int amu_cdata = 2131165187;
			public const int amu_default_balloon = 2131165188;
			public const int amu_document_nest = 2131165189;
			public const int amu_draw_order_ground_overlay = 2131165190;
			public const int amu_extended_data = 2131165191;
			public const int amu_ground_overlay = 2131165192;
			public const int amu_ground_overlay_color = 2131165193;
			public const int amu_inline_style = 2131165194;
			public const int amu_multigeometry_placemarks = 2131165195;
			public const int amu_multiple_placemarks = 2131165196;
			public const int amu_nested_folders = 2131165197;
			public const int amu_nested_multigeometry = 2131165198;
			public const int amu_poly_style_boolean_alpha = 2131165199;
			public const int amu_poly_style_boolean_numeric = 2131165200;
			public const int amu_unknwown_folder = 2131165201;
			public const int amu_unsupported = 2131165202;
			public const int amu_visibility_ground_overlay = 2131165203;
			
			static Raw()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {}
		}
	}
}
#pragma warning restore 1591
