/// <summary>
/// アプリのバンドルバージョン（強制アップデート判定用）
/// </summary>
public static class BundleVersionCheck
{
    public static readonly string BundleVersion = "1.0.9";
}
