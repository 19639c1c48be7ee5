/*
 * Editor-side base class, since it uses UnityEditor, that holds build settings behind
 * IBuildPreference. The settings fall into three groups. The general group holds the bundle and
 * asset versions, the API compatibility level, the preprocessor symbols and a count of scenes to
 * skip. The Android group holds release and development names, the version code, keystore and key
 * alias data, and the expansion file flags. The iOS group holds names, the target OS and the SDK
 * version. The class computes and applies nothing; values stay null, zero or false until a
 * subclass fills them.
 */
using UnityEngine;
using UnityEditor;

namespace Beltelio.Build
{
	public abstract class AbstractBuildPreference : IBuildPreference
	{
		string _bundleVersion;
		int _assetVersion;
		ApiCompatibilityLevel _apiCompativilityLevel;
		string _releasePreprocessorSymbol;
		string _developmentPreprocessorSymbol;
		int _skipScenesCount;

		/// <summary>
		/// The versions and the API level have protected setters, so only a subclass sets them.
		/// </summary>
		public string bundleVersion
		{
			get { return _bundleVersion; }
			protected set { _bundleVersion = value; }
		}

		public int assetVersion
		{
			get { return _assetVersion; }
			protected set { _assetVersion = value; }
		}

		public ApiCompatibilityLevel apiCompatibilityLevel
		{
			get { return _apiCompativilityLevel; }
			protected set { _apiCompativilityLevel = value; }
		}

		/// <summary>
		/// The preprocessor symbols and skipScenesCount have public setters, so any caller, such as
		/// a build step, can overwrite them after construction.
		/// </summary>
		public string releasePreprocessorSymbol
		{
			get { return _releasePreprocessorSymbol; }
			set { _releasePreprocessorSymbol = value; }
		}

		public string developmentPreprocessorSymbol
		{
			get { return _developmentPreprocessorSymbol; }
			set { _developmentPreprocessorSymbol = value; }
		}

		public int skipScenesCount
		{
			get { return _skipScenesCount; }
			set { _skipScenesCount = value; }
		}

		/// <summary>
		/// Android backing fields, each exposed through its own property below.
		/// </summary>
		string _androidReleasePackageName, _androidDevelopmentPackageName;
		string _androidReleaseApplicationName, _androidDevelopmentApplicationName;
		string _androidBundleVersionCode;
		string _androidKeystoreName, _androidKeystorePass, _androidKayaliasName, _androidKeyaliasPass;
		bool _androidUseAPKExpansionFiles, _androidUseObbCheckScene;

		public string androidReleasePackageName
		{
			get { return _androidReleasePackageName; }
			protected set { _androidReleasePackageName = value; }
		}

		public string androidDevelopmentPackageName
		{
			get { return _androidDevelopmentPackageName; }
			protected set { _androidDevelopmentPackageName = value; }
		}

		public string androidReleaseApplicationName
		{
			get { return _androidReleaseApplicationName; }
			protected set { _androidReleaseApplicationName = value; }
		}

		public string androidDevelopmentApplicationName
		{
			get { return _androidDevelopmentApplicationName; }
			protected set { _androidDevelopmentApplicationName = value; }
		}

		/// <summary>
		/// The version code is kept as a string. It and androidUseAPKExpansionFiles are the only
		/// Android values with public setters.
		/// </summary>
		public string androidBundleVersionCode
		{
			get { return _androidBundleVersionCode; }
			set { _androidBundleVersionCode = value; }
		}

		public string androidKeystoreName
		{
			get { return _androidKeystoreName; }
			protected set { _androidKeystoreName = value; }
		}

		public string androidKeystorePass
		{
			get { return _androidKeystorePass; }
			protected set { _androidKeystorePass = value; }
		}

		/// <summary>
		/// Reads and writes _androidKayaliasName.
		/// </summary>
		public string androidKeyaliasName
		{
			get { return _androidKayaliasName; }
			protected set { _androidKayaliasName = value; }
		}

		public string androidKeyaliasPass
		{
			get { return _androidKeyaliasPass; }
			protected set { _androidKeyaliasPass = value; }
		}

		public bool androidUseAPKExpansionFiles
		{
			get { return _androidUseAPKExpansionFiles; }
			set { _androidUseAPKExpansionFiles = value; }
		}

		public bool androidUseObbCheckScene
		{
			get { return _androidUseObbCheckScene; }
			protected set { _androidUseObbCheckScene = value; }
		}

		/// <summary>
		/// iOS backing fields; their setters are all protected, so only a subclass sets them.
		/// </summary>
		string _iOSReleasePackageName, _iOSDevelopmentPackageName, _iOSReleaseApplicationName, _iOSDevelopmentApplicationName;
		iOSTargetOSVersion _iOSTargetOSVersion;
		iOSSdkVersion _iOSSdkVersion;

		public string iOSReleasePackageName
		{
			get { return _iOSReleasePackageName; }
			protected set { _iOSReleasePackageName = value; }
		}

		public string iOSDevelopmentPackageName
		{
			get { return _iOSDevelopmentPackageName; }
			protected set { _iOSDevelopmentPackageName = value; }
		}

		public string iOSReleaseApplicationName
		{
			get { return _iOSReleaseApplicationName; }
			protected set { _iOSReleaseApplicationName = value; }
		}

		public string iOSDevelopmentApplicationName
		{
			get { return _iOSDevelopmentApplicationName; }
			protected set { _iOSDevelopmentApplicationName = value; }
		}

		public iOSTargetOSVersion iOSTargetOSVersion
		{
			get { return _iOSTargetOSVersion; }
			protected set { _iOSTargetOSVersion = value; }
		}

		public iOSSdkVersion iOSSdkVersion
		{
			get { return _iOSSdkVersion; }
			protected set { _iOSSdkVersion = value; }
		}
	}
}
