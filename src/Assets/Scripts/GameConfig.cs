/*
 * Holds the game's fixed settings: the supported locales, the string keys used for labels and
 * feature flags, resource and server paths, and fixed ids and numbers. The only logic is turning a
 * locale code into the name shown to the player. GetLocaleText(string) parses the code into a
 * Locale with GetSelectedLocale, then uses the enum's integer value as an index into
 * s_pLocaleText.
 */
using UnityEngine;

public static class GameConfig
{
    public enum Locale
    {
        ja,
        en,
        fr,
        de,
        es,
        tw,
        ko,
    }

    public enum LabelKeys
    {
        label_news_btn,
        label_recommend_btn,
        label_help_btn,
        label_renaming_btn,
        label_account_btn,
        label_setting_btn,
        label_app_info_btn,
        label_screen_orientation_btn,
        label_portrait_btn,
        label_landscape_btn,
        label_menu_btn,
        label_home_btn,
        label_album_btn,
        label_shop_btn,
        label_album_scale_up_btn,
        label_album_share_btn,
        label_first_name,
        label_last_name,
        label_play_name_input,
        label_play_route_chose,
        label_good_feeling,
        label_turning_point,
        label_good_feeling_is_in_short_supply,
        label_good_feeling_is_enough,
        label_to_supply_good_feeling,
        label_move_special_route,
        label_to_advance,
        label_energy,
        label_energy_disappeared,
        label_now_recovery,
        label_share_recovery,
        label_share,
        label_review_recovery,
        label_review,
        label_stamina_recovery,
        label_server_error_1,
        label_server_error_2,
        label_connection_failure,
    }

    public enum FlagKeys
    {
        flag_iosmode,
        flag_ad_tapjoy_ios,
        flag_ad_tapjoy_android,
        flag_ad_chartboost_ios,
        flag_ad_chartboost_android,
        flag_ad_fox_ios,
        flag_ad_fox_android,
        flag_invitation_ios,
        flag_invitation_android,
        flag_recommend_ios,
        flag_recommend_android,
    }

    public static readonly string application_id = "45";
    public static readonly string game_data = "game_data";
    public static readonly string prev_recovery_time = "prev_recovery_time";
    public static readonly string prev_share_time = "prev_share_time";
    /// <summary>
    /// The environment variable is read once, when the class is first initialised. The fallback
    /// applies only when the variable is missing, since ?? tests for null; a variable set to an
    /// empty string is used as it is.
    /// </summary>
    public static readonly string dev_server_path = System.Environment.GetEnvironmentVariable("TORSATO_SERVER") ?? "http://203.0.113.10/";
    public static readonly string release_server_path = "http://web.game-server.example/";
    public static readonly string game_bgm_path = "Sounds/Bgm/mu_aaop";
    public static readonly string next_story_bgm_path = "Sounds/Bgm/mu_aano";
    public static readonly string decide_btn_se_path = "Sounds/Se/decide";
    public static readonly string cancel_btn_se_path = "Sounds/Se/cancel";
    public static readonly string[] sender_ids = new string[] { "YOUR_GCM_SENDER_ID" };
    public static readonly string public_key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    public static readonly int fox_ltv_tutorial_clear = 7218;
    public static readonly int fox_route_end = 7219;
    public static readonly int fox_ltv_purchase = 7220;

    /// <summary>
    /// Indexed by the integer value of Locale, so this array must list names in the same order as
    /// the enum's members and have one entry for each member.
    /// </summary>
    private static string[] s_pLocaleText = new string[] {
        "日本語",
        "English",
        "Français",
        "Deutsch",
        "español",
        "中國（繁體）",
        "한국어",
    };

    public static string GetLocaleText(string locale)
    {
        // For example, "fr" parses to Locale.fr, which has value 2, and returns "Français".
        return s_pLocaleText[(int)GetSelectedLocale(locale)];
    }

    public static string GetLocaleText(Locale locale)
    {
        return s_pLocaleText[(int)locale];
    }

    public static Locale GetSelectedLocale(string localeText)
    {
        // Enum.Parse matches member names case-sensitively here. It throws on a code that names no
        // Locale member, such as "FR" or an empty string, so both GetLocaleText overloads accept
        // only the exact lowercase codes.
        return (Locale)System.Enum.Parse(typeof(Locale), localeText);
    }

    public static string GetLabelKey(LabelKeys key)
    {
        // The key is the enum member's name, so renaming a member changes the key string that gets
        // looked up.
        return key.ToString();
    }

    public static string GetFlagKey(FlagKeys key)
    {
        return key.ToString();
    }
}
