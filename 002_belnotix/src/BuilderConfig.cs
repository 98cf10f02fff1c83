/*
 * Holds build and release settings as static fields with built-in defaults, and Set can overwrite
 * some of them from a JSON string. The remaining methods compose names from these fields: the app
 * binary name, the app id and channel/version strings. ly_name_id, GetVersionAndLianYun and
 * GetVersionAndLianYunShort cache their result on first use. Set must therefore run before they
 * are first read, or they keep strings built from the defaults.
 */
using System.Collections;

public static class BuilderConfig
{
    public const string app_name = "gartelix";
	public static string lang_id = "cn";
	public static string app_id_prefix = "com.seltenor.smsy";
    public static string ly_name = "kl"; //kl设置为连运的默认配置
	public static string ly_id = string.Empty; //连运的游戏ID
	private static string _ly_name_id;
	public static string version_code = "1";
	public static string local_version = "1.103.02.111900";
	public static string local_code_version = "1.6";
	public static string area_id = "tw";
	public static int full_app_quality = 1;
	public static string build_path_name = "E:/Work_gartelix/client2/Android/temp";
	public static string out_project_path = "/Users/mac/work/gartelix_project";
	public static string xcode_setting_name = "XcodeProjectSetting_cn.asset";
	public static string servinfo_url = "http://game-gartelix.example/servinfo.php";
	public static string servinfo_url2 = string.Empty;
	public static string server_url = "http://game-gartelix.example";
	public static string script_define = string.Empty;
    public static string app_ext = "apk";

    public static string os_name = "android";

    public static bool is_android = true;

    public static int start = 0;
    /// <summary>
    /// 是否启用Profiler
    /// </summary>
    public static bool is_profiler = false;

    //检测语言环境（0：打包语言，1：当前语言）
    public static int is_auto_lang = 0;

    public static bool is_ios = false;
    public static bool is_app_store = false;

    /// <summary>
    /// Does nothing on null or empty input. A missing string key sets its field to null through the
    /// direct cast, while full_app_quality must decode to a boxed int or the cast throws. start is
    /// the only optional key and defaults to 0.
    /// </summary>
    public static void Set(string config)
    {
        if (string.IsNullOrEmpty(config))
            return;
        var dic = MiniJSON.JsonDecode(config) as Hashtable;
        lang_id = (string)dic["lang_id"];
        app_id_prefix = (string)dic["app_id_prefix"];
        ly_name = (string)dic["ly_name"];
        local_version = (string)dic["local_version"];
        full_app_quality = (int)dic["full_app_quality"];
        start = dic.ContainsKey("start") ? (int)dic["start"] : 0;
        server_url = (string)dic["server_url"];
        // servinfo_url is always rebuilt from the new server_url by appending "/servinfo.php".
        // servinfo_url2 and the other fields not read here keep their values.
        servinfo_url = string.Format("{0}/servinfo.php", server_url);
    }

    /// <summary>
    /// Example: with the defaults, version "1.6" gives "gartelix-kl-v1.6.apk".
    /// </summary>
    public static string GetAppBinName(string version)
    {
        return string.Format("{0}-{1}-v{2}.{3}", app_name, ly_name, version, app_ext);
    }

    /// <summary>
    /// With the defaults this gives "com.seltenor.smsy.kl".
    /// </summary>
    public static string GetAppId()
    {
        return string.Format("{0}.{1}", app_id_prefix, ly_name);
    }

    /// <summary>
    /// Built once, then reused. It is ly_name alone when ly_id is empty; otherwise, for example,
    /// "kl" and "7" give "kl_7". Later changes to ly_name or ly_id are not reflected.
    /// </summary>
    public static string ly_name_id
    {
        get
        {
            if (_ly_name_id == null)
            {
                if (string.IsNullOrEmpty(ly_id))
                {
                    _ly_name_id = ly_name;
                }
                else
                {
                    _ly_name_id = ly_name + "_" + ly_id;
                }
            }
            return _ly_name_id;
        }
    }

    /// <summary>
    /// 端渠道及版本号简介 例 kl-v1.100.31.031714
    /// </summary>
    private static string s_tmp_002;
    /// <summary>
    /// Cached on first call. With the defaults it gives "kl-v1.103.02.111900", and a later Set does
    /// not refresh it.
    /// </summary>
    public static string GetVersionAndLianYun()
    {
        return s_tmp_002 ?? (s_tmp_002 = string.Format("{0}-v{1}", ly_name, local_version));
    }

    /// <summary>
    /// 游戏版本号加V 例 v1.100.31.031714
    /// </summary>
    private static string s_tmp_001;
    /// <summary>
    /// Same caching. With the defaults it gives "v1.103.02.111900".
    /// </summary>
    public static string GetVersionAndLianYunShort()
    {
        return s_tmp_001 ?? (s_tmp_001 = string.Format("v{0}", local_version));
    }
}
