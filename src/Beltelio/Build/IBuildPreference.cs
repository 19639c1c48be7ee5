/*
 * Describes the values a build step reads to produce Android and iOS players. These are version
 * strings, preprocessor symbols, package and application names for each release or development
 * target, Android signing and expansion-file switches, and iOS target and SDK choices. Each
 * platform has separate release and development names, so one preference object can drive both
 * kinds of build.
 */
namespace Beltelio.Build
{

	/// <summary>
	/// Most members are get-only. Only the preprocessor symbols, skipScenesCount,
	/// androidBundleVersionCode and androidUseAPKExpansionFiles have setters, so build code can
	/// change just those. The version code is kept as a string.
	/// </summary>
	public interface IBuildPreference
	{

		// アプリケーションのバージョン番号文字列
		// MEMO: Bundle Version, AssetVersion と AssetBundle のバージョンはそれぞれ独立した値である
		string bundleVersion { get; }

		// アセットのバージョン
		int assetVersion { get; }

		// .NET framework のバージョン
		ApiCompatibilityLevel apiCompatibilityLevel { get; }

		// #if RELEASE で分岐されるプリプロセッサ
		string releasePreprocessorSymbol { get; set; }

		// #if DEVELOPMENT で分岐されるプリプロセッサ
		string developmentPreprocessorSymbol { get; set; }

		// 最初から数えてスキップしているシーンの数
		int skipScenesCount { get; set; }

		// Android 向けの各プロパティ

		// Android Release接続先のパッケージ名
		string androidReleasePackageName { get; }

		// Android Development接続先のパッケージ名
		string androidDevelopmentPackageName { get; }

		// Android Release時ジェネレート先のアプリケーション名
		string androidReleaseApplicationName { get; }

		// Android Development時ジェネレート先のアプリケーション名
		string androidDevelopmentApplicationName { get; }

		// Android Release時のBundle Version Code
		string androidBundleVersionCode { get; set; }

		// Android keystore 名
		string androidKeystoreName { get; }

		// Android keystore ﾊﾟｽﾜｰﾄﾞ
		string androidKeystorePass { get; }

		// Android keyalias 名
		string androidKeyaliasName { get; }

		// Android keyalias ﾊﾟｽﾜｰﾄﾞ
		string androidKeyaliasPass { get; }

		// Expansion Files を使用するかどうか
		bool androidUseAPKExpansionFiles { get; set; }

		// obb checkシーンを使用するかどうかの情報
		bool androidUseObbCheckScene { get; }

		// iOS 向けの各プロパティ

		// iOS Release時公開先のパッケージ名
		string iOSReleasePackageName { get; }

		// iOS Development時公開先のパッケージ名
		string iOSDevelopmentPackageName { get; }

		// iOS Release時公開先のアプリケーション名
		string iOSReleaseApplicationName { get; }

		// iOS Development時公開先のアプリケーション名
		string iOSDevelopmentApplicationName { get; }

		// ターゲットiOSバージョン
		iOSTargetOSVersion iOSTargetOSVersion { get; }

		// iOS SDKバージョン
		iOSSdkVersion iOSSdkVersion { get; }

	}

}
