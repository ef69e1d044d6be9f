/*
 * Holds the player's mutable state: display and sound settings, character name, stamina, unlocked
 * album entries, position in the current route and scenario, chosen language and version tracking.
 * The constructor sets the starting values, including a language code picked from the device's
 * system language. GetScenarioPath combines route_id, select_lang and scenario_index into a file
 * path under Unity's persistent data folder.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameData
{
    public bool screen_portrait;                              // 横画面表示 縦画面表示
    public bool read_prologue;                                // オープニング再生 
    public bool sound_mute;                                   // サウンドミュート
    public double bgm_volume, se_volume, voice_volume;        // サウンドボリューム

    public string user_last_name, user_first_name;            // 主人公名前

    public int tap_stamina;                                   // 体力 タップで減るやつ

    public string start_up_json_str;                          // 起動時に取得するJSONのリストを数のまま

    public List<string> release_album_list;                   // スチル解放一覧のリスト

    public int good_feeling;                                  // いい感じゲージ
    public string route_id;                                   // 現在進行中ルートID
    public int scenario_index;                                // シナリオインデックス
    public int action_index;                                  // アクションインデックス
    public string prev_bg_file_name;                          // 背景 前回使用分のファイル名
    public string prev_bgm_file_name;                         // BGM 前回使用分のファイル名
    public string prev_chara_file_name;                       // キャラ 前回使用分のファイル名
    public string select_lang;                                // 選択言語

    public int energy_shortage_count;                         // 残機不足のカウントを保持（残機0→リトライボタンで残機0-の場合もここに+1）
    public int app_build_version;                             // アプリビルドバージョン
    public int route_build_version;                           // ルートビルドバージョン
    public List<string> route_version_up_list;                // バージョンアップしたルートが確認できるリスト

    public int chartboost_timing_cnt;                         // チャートブースト 表示タイミング試行回数

    /// <summary>
    /// Fields not assigned here, such as read_prologue, good_feeling and chartboost_timing_cnt,
    /// start at the C# defaults of false or 0.
    /// </summary>
    public GameData()
    {
        this.screen_portrait = false;
        this.sound_mute = false;
        this.bgm_volume = this.se_volume = this.voice_volume = 0.5;
        this.user_last_name = this.user_first_name = string.Empty;
        // Starts at -1, so a new save can be told apart from stamina that has actually run down to
        // zero.
        this.tap_stamina = -1;
        this.release_album_list = new List<string>();
        this.route_id = "1";
        this.action_index = 0;
        this.scenario_index = 1;
        this.prev_bg_file_name = this.prev_bgm_file_name = this.prev_chara_file_name = string.Empty;
        this.start_up_json_str = string.Empty;
        // Any system language without a case below keeps "ja". For example,
        // SystemLanguage.ChineseSimplified falls to the default and selects Japanese. Every value
        // set here is a name in GameConfig.Locale, so select_lang can be passed to
        // GameConfig.GetSelectedLocale without it throwing.
        string pLang = "ja";
        switch (Application.systemLanguage)
        {
        case SystemLanguage.Japanese:
            pLang = "ja";
            break;
        case SystemLanguage.English:
            pLang = "en";
            break;
        case SystemLanguage.French:
            pLang = "fr";
            break;
        case SystemLanguage.German:
            pLang = "de";
            break;
        case SystemLanguage.Spanish:
            pLang = "es";
            break;
        case SystemLanguage.ChineseTraditional:
            pLang = "tw";
            break;
        case SystemLanguage.Korean:
            pLang = "ko";
            break;
        default:
            break;
        }
        this.select_lang = pLang;
        this.energy_shortage_count = 0;
        this.app_build_version = 9;     // to ver1.0.9 初期値
        this.route_build_version = 8;   // to ver1.0.9 初期値
        this.route_version_up_list = new List<string>();
        // to ver1.0.8 初期値 暫定対応
        this.route_version_up_list.Add("2");
    }

    public string GetScenarioPath()
    {
        // Route "1" always loads scenario 1, whatever scenario_index holds. For route "3" with
        // select_lang "en" and scenario_index 4, the path is
        // "<persistentDataPath>/route/3/scenario/en/4". For route "1" with index 5, it is
        // ".../route/1/scenario/en/1".
        int pScenarioNum = (this.route_id == "1") ? 1 : this.scenario_index;
        return string.Format("{0}/route/{1}/scenario/{2}/{3}", Application.persistentDataPath, this.route_id, this.select_lang, pScenarioNum);
    }
}
