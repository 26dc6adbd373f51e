#pragma warning disable 1591

namespace GarveRex.Droid {
	
	
	/// <summary>
	///  Auto-generated class containing all application resources defined within this app's res directory  
	/// </summary>
	public partial class Resource {
		
		public partial class String {
			
			// aapt resource value: 0x7f09005b
			public const int ActivateAutoPauseResumeText = 2131296347;
			
			// aapt resource value: 0x7f0900a1
			public const int AddGearsToTrackText = 2131296417;
			
			// aapt resource value: 0x7f0900a2
			public const int AddText = 2131296418;
			
			// aapt resource value: 0x7f09003b
			public const int ApplicationName = 2131296315;
			
			// aapt resource value: 0x7f09005c
			public const int AveragePaceText = 2131296348;
			
			// aapt resource value: 0x7f09005d
			public const int BatteryLowVoice = 2131296349;
			
			// aapt resource value: 0x7f09005e
			public const int BeginRunText = 2131296350;
			
			// aapt resource value: 0x7f09005f
			public const int CancelText = 2131296351;
			
			// aapt resource value: 0x7f0900ae
			public const int DeletePromptText = 2131296430;
			
			// aapt resource value: 0x7f090060
			public const int DeleteRunText = 2131296352;
			
			// aapt resource value: 0x7f0900a3
			public const int DeleteText = 2131296419;
			
			// aapt resource value: 0x7f090061
			public const int DistanceLowercaseText = 2131296353;
			
			// aapt resource value: 0x7f090062
			public const int DistanceText = 2131296354;
			
			// aapt resource value: 0x7f090063
			public const int DurationText = 2131296355;
			
			// aapt resource value: 0x7f090064
			public const int FastWalkText = 2131296356;
			
			// aapt resource value: 0x7f09009c
			public const int FemaleText = 2131296412;
			
			// aapt resource value: 0x7f090065
			public const int FindingLocationText = 2131296357;
			
			// aapt resource value: 0x7f090066
			public const int FullProgressText = 2131296358;
			
			// aapt resource value: 0x7f0900ab
			public const int GearNameHintText = 2131296427;
			
			// aapt resource value: 0x7f0900a4
			public const int GearText = 2131296420;
			
			// aapt resource value: 0x7f090067
			public const int GetRunningText = 2131296359;
			
			// aapt resource value: 0x7f090068
			public const int HardZoneVoice = 2131296360;
			
			// aapt resource value: 0x7f09003a
			public const int Hello = 2131296314;
			
			// aapt resource value: 0x7f0900ac
			public const int ImperialMileageText = 2131296428;
			
			// aapt resource value: 0x7f090069
			public const int ImperialUnitsText = 2131296361;
			
			// aapt resource value: 0x7f09006a
			public const int LastSplitLowercaseText = 2131296362;
			
			// aapt resource value: 0x7f09006b
			public const int LightZoneVoice = 2131296363;
			
			// aapt resource value: 0x7f09006c
			public const int LiveTrackingStartVoice = 2131296364;
			
			// aapt resource value: 0x7f09006d
			public const int LiveTrackingStopVoice = 2131296365;
			
			// aapt resource value: 0x7f09006e
			public const int LocationDisabledMessageEnaableText = 2131296366;
			
			// aapt resource value: 0x7f09006f
			public const int LocationDisabledMessageText = 2131296367;
			
			// aapt resource value: 0x7f090070
			public const int LocationDisabledMessageTitle = 2131296368;
			
			// aapt resource value: 0x7f090071
			public const int LongRunVoice = 2131296369;
			
			// aapt resource value: 0x7f09009d
			public const int MaleText = 2131296413;
			
			// aapt resource value: 0x7f09009e
			public const int MapStyleAerialText = 2131296414;
			
			// aapt resource value: 0x7f09009f
			public const int MapStyleRoadText = 2131296415;
			
			// aapt resource value: 0x7f0900a0
			public const int MapStyleText = 2131296416;
			
			// aapt resource value: 0x7f090072
			public const int MetriUnitsText = 2131296370;
			
			// aapt resource value: 0x7f0900ad
			public const int MetricMileageText = 2131296429;
			
			// aapt resource value: 0x7f0900a5
			public const int MileageInputText = 2131296421;
			
			// aapt resource value: 0x7f0900a6
			public const int MileageText = 2131296422;
			
			// aapt resource value: 0x7f090073
			public const int MinPerKmText = 2131296371;
			
			// aapt resource value: 0x7f090074
			public const int MinPerMileText = 2131296372;
			
			// aapt resource value: 0x7f090075
			public const int ModerateZoneVoice = 2131296373;
			
			// aapt resource value: 0x7f0900a7
			public const int NameText = 2131296423;
			
			// aapt resource value: 0x7f0900af
			public const int NoText = 2131296431;
			
			// aapt resource value: 0x7f090076
			public const int NoneVoiceOption = 2131296374;
			
			// aapt resource value: 0x7f090077
			public const int NormalWalkText = 2131296375;
			
			// aapt resource value: 0x7f090078
			public const int PaceLowercaseText = 2131296376;
			
			// aapt resource value: 0x7f090079
			public const int ProgessCheerText = 2131296377;
			
			// aapt resource value: 0x7f09007a
			public const int ProgressDuringRunText = 2131296378;
			
			// aapt resource value: 0x7f09007b
			public const int ProgressVoice = 2131296379;
			
			// aapt resource value: 0x7f0900b2
			public const int ProjectionLowercaseText = 2131296434;
			
			// aapt resource value: 0x7f09007c
			public const int RecoveryZoneVoice = 2131296380;
			
			// aapt resource value: 0x7f09007d
			public const int RunAutoPauseVoice = 2131296381;
			
			// aapt resource value: 0x7f09007e
			public const int RunAutoResumeVoice = 2131296382;
			
			// aapt resource value: 0x7f09007f
			public const int RunAutoStartVoice = 2131296383;
			
			// aapt resource value: 0x7f090080
			public const int RunPausedVoice = 2131296384;
			
			// aapt resource value: 0x7f090081
			public const int RunResumedVoice = 2131296385;
			
			// aapt resource value: 0x7f090082
			public const int RunStartedVoice = 2131296386;
			
			// aapt resource value: 0x7f090083
			public const int RunsText = 2131296387;
			
			// aapt resource value: 0x7f0900a9
			public const int SaveText = 2131296425;
			
			// aapt resource value: 0x7f0900b1
			public const int SendFeedbackText = 2131296433;
			
			// aapt resource value: 0x7f090084
			public const int SettingsLowercaseText = 2131296388;
			
			// aapt resource value: 0x7f090085
			public const int SlowWalkText = 2131296389;
			
			// aapt resource value: 0x7f090086
			public const int SpeedExceededVoice = 2131296390;
			
			// aapt resource value: 0x7f090087
			public const int SpeedUpSlowDownNotificationsText = 2131296391;
			
			// aapt resource value: 0x7f090088
			public const int SpeedZoneVoice = 2131296392;
			
			// aapt resource value: 0x7f090089
			public const int SplitHeartrateVoice = 2131296393;
			
			// aapt resource value: 0x7f09008a
			public const int SplitLowercaseText = 2131296394;
			
			// aapt resource value: 0x7f09008e
			public const int SplitTimeVoice = 2131296398;
			
			// aapt resource value: 0x7f09008b
			public const int SplitsAnd1MinVoiceOption = 2131296395;
			
			// aapt resource value: 0x7f09008c
			public const int SplitsAnd5MinVoiceOption = 2131296396;
			
			// aapt resource value: 0x7f09008d
			public const int SplitsVoiceOption = 2131296397;
			
			// aapt resource value: 0x7f09008f
			public const int StartPauseLowercaseText = 2131296399;
			
			// aapt resource value: 0x7f090090
			public const int StartStopPauseNotificationsText = 2131296400;
			
			// aapt resource value: 0x7f090091
			public const int StopSaveLowercaseText = 2131296401;
			
			// aapt resource value: 0x7f0900aa
			public const int String1 = 2131296426;
			
			// aapt resource value: 0x7f090092
			public const int TimeLowercaseText = 2131296402;
			
			// aapt resource value: 0x7f090093
			public const int TotalDistanceVoice = 2131296403;
			
			// aapt resource value: 0x7f090094
			public const int TrackText = 2131296404;
			
			// aapt resource value: 0x7f090095
			public const int UnitKilometerText = 2131296405;
			
			// aapt resource value: 0x7f09009b
			public const int UnitKmShortText = 2131296411;
			
			// aapt resource value: 0x7f090096
			public const int UnitKmText = 2131296406;
			
			// aapt resource value: 0x7f090098
			public const int UnitMiText = 2131296408;
			
			// aapt resource value: 0x7f090097
			public const int UnitMileText = 2131296407;
			
			// aapt resource value: 0x7f090099
			public const int UnitsText = 2131296409;
			
			// aapt resource value: 0x7f0900a8
			public const int UnnamedItemText = 2131296424;
			
			// aapt resource value: 0x7f09009a
			public const int VoiceNotificationsText = 2131296410;
			
			// aapt resource value: 0x7f0900b0
			public const int YesText = 2131296432;
			
			// aapt resource value: 0x7f090016
			public const int abc_action_bar_home_description = 2131296278;
			
			// aapt resource value: 0x7f090017
			public const int abc_action_bar_home_description_format = 2131296279;
			
			// aapt resource value: 0x7f090018
			public const int abc_action_bar_home_subtitle_description_format = 2131296280;
			
			// aapt resource value: 0x7f090019
			public const int abc_action_bar_up_description = 2131296281;
			
			// aapt resource value: 0x7f09001a
			public const int abc_action_menu_overflow_description = 2131296282;
			
			// aapt resource value: 0x7f09001b
			public const int abc_action_mode_done = 2131296283;
			
			// aapt resource value: 0x7f09001c
			public const int abc_activity_chooser_view_see_all = 2131296284;
			
			// aapt resource value: 0x7f09001d
			public const int abc_activitychooserview_choose_application = 2131296285;
			
			// aapt resource value: 0x7f09001e
			public const int abc_capital_off = 2131296286;
			
			// aapt resource value: 0x7f09001f
			public const int abc_capital_on = 2131296287;
			
			// aapt resource value: 0x7f09002b
			public const int abc_font_family_body_1_material = 2131296299;
			
			// aapt resource value: 0x7f09002c
			public const int abc_font_family_body_2_material = 2131296300;
			
			// aapt resource value: 0x7f09002d
			public const int abc_font_family_button_material = 2131296301;
			
			// aapt resource value: 0x7f09002e
			public const int abc_font_family_caption_material = 2131296302;
			
			// aapt resource value: 0x7f09002f
			public const int abc_font_family_display_1_material = 2131296303;
			
			// aapt resource value: 0x7f090030
			public const int abc_font_family_display_2_material = 2131296304;
			
			// aapt resource value: 0x7f090031
			public const int abc_font_family_display_3_material = 2131296305;
			
			// aapt resource value: 0x7f090032
			public const int abc_font_family_display_4_material = 2131296306;
			
			// aapt resource value: 0x7f090033
			public const int abc_font_family_headline_material = 2131296307;
			
			// aapt resource value: 0x7f090034
			public const int abc_font_family_menu_material = 2131296308;
			
			// aapt resource value: 0x7f090035
			public const int abc_font_family_subhead_material = 2131296309;
			
			// aapt resource value: 0x7f090036
			public const int abc_font_family_title_material = 2131296310;
			
			// aapt resource value: 0x7f090020
			public const int abc_search_hint = 2131296288;
			
			// aapt resource value: 0x7f090021
			public const int abc_searchview_description_clear = 2131296289;
			
			// aapt resource value: 0x7f090022
			public const int abc_searchview_description_query = 2131296290;
			
			// aapt resource value: 0x7f090023
			public const int abc_searchview_description_search = 2131296291;
			
			// aapt resource value: 0x7f090024
			public const int abc_searchview_description_submit = 2131296292;
			
			// aapt resource value: 0x7f090025
			public const int abc_searchview_description_voice = 2131296293;
			
			// aapt resource value: 0x7f090026
			public const int abc_shareactionprovider_share_with = 2131296294;
			
			// aapt resource value: 0x7f090027
			public const int abc_shareactionprovider_share_with_application = 2131296295;
			
			// aapt resource value: 0x7f090028
			public const int abc_toolbar_collapse_description = 2131296296;
			
			// aapt resource value: 0x7f0900b3
			public const int app_id = 2131296435;
			
			// aapt resource value: 0x7f090037
			public const int appbar_scrolling_view_behavior = 2131296311;
			
			// aapt resource value: 0x7f090038
			public const int bottom_sheet_behavior = 2131296312;
			
			// aapt resource value: 0x7f09003d
			public const int cancel = 2131296317;
			
			// aapt resource value: 0x7f090039
			public const int character_counter_pattern = 2131296313;
			
			// aapt resource value: 0x7f09003e
			public const int com_facebook_device_auth_instructions = 2131296318;
			
			// aapt resource value: 0x7f09003f
			public const int com_facebook_image_download_unknown_error = 2131296319;
			
			// aapt resource value: 0x7f090040
			public const int com_facebook_internet_permission_error_message = 2131296320;
			
			// aapt resource value: 0x7f090041
			public const int com_facebook_internet_permission_error_title = 2131296321;
			
			// aapt resource value: 0x7f090042
			public const int com_facebook_like_button_liked = 2131296322;
			
			// aapt resource value: 0x7f090043
			public const int com_facebook_like_button_not_liked = 2131296323;
			
			// aapt resource value: 0x7f090044
			public const int com_facebook_loading = 2131296324;
			
			// aapt resource value: 0x7f090045
			public const int com_facebook_loginview_cancel_action = 2131296325;
			
			// aapt resource value: 0x7f090046
			public const int com_facebook_loginview_log_in_button = 2131296326;
			
			// aapt resource value: 0x7f090047
			public const int com_facebook_loginview_log_in_button_long = 2131296327;
			
			// aapt resource value: 0x7f090048
			public const int com_facebook_loginview_log_out_action = 2131296328;
			
			// aapt resource value: 0x7f090049
			public const int com_facebook_loginview_log_out_button = 2131296329;
			
			// aapt resource value: 0x7f09004a
			public const int com_facebook_loginview_logged_in_as = 2131296330;
			
			// aapt resource value: 0x7f09004b
			public const int com_facebook_loginview_logged_in_using_facebook = 2131296331;
			
			// aapt resource value: 0x7f09004c
			public const int com_facebook_send_button_text = 2131296332;
			
			// aapt resource value: 0x7f09004d
			public const int com_facebook_share_button_text = 2131296333;
			
			// aapt resource value: 0x7f09004e
			public const int com_facebook_tooltip_default = 2131296334;
			
			// aapt resource value: 0x7f090001
			public const int common_google_play_services_enable_button = 2131296257;
			
			// aapt resource value: 0x7f090002
			public const int common_google_play_services_enable_text = 2131296258;
			
			// aapt resource value: 0x7f090003
			public const int common_google_play_services_enable_title = 2131296259;
			
			// aapt resource value: 0x7f090004
			public const int common_google_play_services_install_button = 2131296260;
			
			// aapt resource value: 0x7f090005
			public const int common_google_play_services_install_text_phone = 2131296261;
			
			// aapt resource value: 0x7f090006
			public const int common_google_play_services_install_text_tablet = 2131296262;
			
			// aapt resource value: 0x7f090007
			public const int common_google_play_services_install_title = 2131296263;
			
			// aapt resource value: 0x7f090008
			public const int common_google_play_services_notification_ticker = 2131296264;
			
			// aapt resource value: 0x7f090000
			public const int common_google_play_services_unknown_issue = 2131296256;
			
			// aapt resource value: 0x7f090009
			public const int common_google_play_services_unsupported_text = 2131296265;
			
			// aapt resource value: 0x7f09000a
			public const int common_google_play_services_unsupported_title = 2131296266;
			
			// aapt resource value: 0x7f09000b
			public const int common_google_play_services_update_button = 2131296267;
			
			// aapt resource value: 0x7f09000c
			public const int common_google_play_services_update_text = 2131296268;
			
			// aapt resource value: 0x7f09000d
			public const int common_google_play_services_update_title = 2131296269;
			
			// aapt resource value: 0x7f09000e
			public const int common_google_play_services_updating_text = 2131296270;
			
			// aapt resource value: 0x7f09000f
			public const int common_google_play_services_updating_title = 2131296271;
			
			// aapt resource value: 0x7f090010
			public const int common_google_play_services_wear_update_text = 2131296272;
			
			// aapt resource value: 0x7f090011
			public const int common_open_on_phone = 2131296273;
			
			// aapt resource value: 0x7f090012
			public const int common_signin_button_text = 2131296274;
			
			// aapt resource value: 0x7f090013
			public const int common_signin_button_text_long = 2131296275;
			
			// aapt resource value: 0x7f090059
			public const int fab_scroll_shrink_grow_autohide_behavior = 2131296345;
			
			// aapt resource value: 0x7f09005a
			public const int fab_scroll_translation_autohide_behavior = 2131296346;
			
			// aapt resource value: 0x7f090058
			public const int library_name = 2131296344;
			
			// aapt resource value: 0x7f09004f
			public const int messenger_send_button_text = 2131296335;
			
			// aapt resource value: 0x7f09003c
			public const int ok = 2131296316;
			
			// aapt resource value: 0x7f090050
			public const int q = 2131296336;
			
			// aapt resource value: 0x7f090051
			public const int quarter = 2131296337;
			
			// aapt resource value: 0x7f090029
			public const int search_menu_title = 2131296297;
			
			// aapt resource value: 0x7f090052
			public const int sfchart_close_label = 2131296338;
			
			// aapt resource value: 0x7f090053
			public const int sfchart_high_label = 2131296339;
			
			// aapt resource value: 0x7f090054
			public const int sfchart_low_label = 2131296340;
			
			// aapt resource value: 0x7f090055
			public const int sfchart_open_label = 2131296341;
			
			// aapt resource value: 0x7f09002a
			public const int status_bar_notification_info_overflow = 2131296298;
			
			// aapt resource value: 0x7f090014
			public const int v7_preference_off = 2131296276;
			
			// aapt resource value: 0x7f090015
			public const int v7_preference_on = 2131296277;
			
			// aapt resource value: 0x7f090056
			public const int w = 2131296342;
			
			// aapt resource value: 0x7f090057
			public const int week = 2131296343;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
