/*
 * Holds integer shader property IDs, each computed once by Shader.PropertyToID when the class's
 * static fields are first initialized. Callers pass these ints to material and property-block
 * getters and setters instead of strings. Two names are also kept as public strings, and their ID
 * fields are derived from them so each name and its ID stay in step. Nothing here changes after
 * initialization.
 */
namespace UnityEngine
{
	/// <summary>
	/// ShaderProperty is responsible for caching pre-calculated Shader property IDs.
	/// </summary>
	/// <remarks>
	/// This allows faster getting and setting of shader properties without
	/// having to always use string references to them.
	/// It's useful to cache the IDs of shader properties that are used regularly.
	/// </remarks>
	/// <seealso cref="Shader.PropertyToID"/>
	public class ShaderProperty
	{
		// Texture properties.
		public static readonly string	NormalTexName		= "_BumpMap";
		/// <summary>
		/// Static readonly initializers run in declaration order, so both name strings must stay
		/// above the ID fields built from them; moved below, those IDs would be computed from a
		/// null name.
		/// </summary>
		public static readonly string	OpacityTexName		= "_OpacityTex";

		/// <summary>
		/// PropertyToID gives the same ID for the same name throughout one run of the game, but IDs
		/// can differ between runs, so these ints must never be saved or sent outside the process.
		/// </summary>
		public static readonly int	MainTex				= Shader.PropertyToID("_MainTex");
		public static readonly int	ScrollTex			= Shader.PropertyToID("_ScrollTex");
		/// <summary>
		/// Built from NormalTexName rather than a second literal, so renaming the string also
		/// updates the ID.
		/// </summary>
		public static readonly int	NormalTex			= Shader.PropertyToID(NormalTexName);
		public static readonly int	Cube				= Shader.PropertyToID("_Cube");
		public static readonly int	ReflectionCube		= Shader.PropertyToID("_ReflectionCube");
		/// <summary>
		/// Built from OpacityTexName for the same reason as NormalTex, keeping the ID and its
		/// string form in agreement.
		/// </summary>
		public static readonly int	OpacityTex			= Shader.PropertyToID(OpacityTexName);
		public static readonly int	TintTex				= Shader.PropertyToID("_TintMap");
		public static readonly int	ColorEmissionTex	= Shader.PropertyToID("_ColorEmissionTex");
		public static readonly int	SunRampTex			= Shader.PropertyToID("_SunRampTex");
		public static readonly int	BorderTex			= Shader.PropertyToID("_BorderTex");

		// Weather maps.
		public static readonly int	ClearTex			= Shader.PropertyToID("_ClearTex");
		public static readonly int	CloudyTex			= Shader.PropertyToID("_CludyTex");

		// Color properties.
		public static readonly int	MainColor			= Shader.PropertyToID("_Color");
		/// <summary>
		/// Each ID maps a distinct name, so setting Tint leaves SkinTint, HairTint and HatTint
		/// unchanged unless a shader reads one name for several uses.
		/// </summary>
		public static readonly int	Tint				= Shader.PropertyToID("_Tint");
		public static readonly int	SkinTint			= Shader.PropertyToID("_SkinTint");
		public static readonly int	HairTint			= Shader.PropertyToID("_HairTint");
		public static readonly int	HatTint				= Shader.PropertyToID("_HatTint");
		public static readonly int	EmissionColor		= Shader.PropertyToID("_EmissionColor");
		public static readonly int	PrimaryTint			= Shader.PropertyToID("_PrimaryTint");
		public static readonly int	SecondaryTint		= Shader.PropertyToID("_SecondaryTint");
		public static readonly int	TintR				= Shader.PropertyToID("_TintR");
		public static readonly int	TintG				= Shader.PropertyToID("_TintG");
		public static readonly int	TintB				= Shader.PropertyToID("_TintB");

		// Arbitrary uniforms.
		public static readonly int	CameraPos			= Shader.PropertyToID("_CameraPos");
		/// <summary>
		/// Any name gets an ID even if no shader declares it; setting such an ID on a material has
		/// no visible effect and raises no error.
		/// </summary>
		public static readonly int	Progress			= Shader.PropertyToID("_Progress");
		public static readonly int	AmbientLight		= Shader.PropertyToID("_AmbientLight");
		public static readonly int	SunPos				= Shader.PropertyToID("_SunPos");
		public static readonly int	HeightTile			= Shader.PropertyToID("_HeightTile");
		public static readonly int	CloudTile			= Shader.PropertyToID("_CloudTile");
		public static readonly int	OutlineWidth		= Shader.PropertyToID("_OutlineWidth");
		public static readonly int	Plugged				= Shader.PropertyToID("_Plugged");

		public static readonly int	FullColor			= Shader.PropertyToID("_FullColor");
		public static readonly int	EmptyColor			= Shader.PropertyToID("_EmptyColor");
		public static readonly int	SpecularColor		= Shader.PropertyToID("_SpecularColor");
		public static readonly int	FillRatio			= Shader.PropertyToID("_FillRatio");

		public static readonly int	SunVector			= Shader.PropertyToID("_SunVector");
		public static readonly int	SunLightColor		= Shader.PropertyToID("_SunLightColor");
		public static readonly int	AmbientLightColor	= Shader.PropertyToID("_AmbientLightColor");

		// ** ATMO SCATTER **
		public static readonly int	Scale					= Shader.PropertyToID("_Scale");
		/// <summary>
		/// These IDs take effect only on materials whose shader declares the exact same property
		/// names, case included.
		/// </summary>
		public static readonly int	YOffset					= Shader.PropertyToID("_YOffset");
		public static readonly int	BloomFactor				= Shader.PropertyToID("_BloomFactor");
		public static readonly int	CloudFactor				= Shader.PropertyToID("_CloudFactor");
		public static readonly int	SkyColor				= Shader.PropertyToID("_SkyColor");
		public static readonly int	SkyAlpha				= Shader.PropertyToID("_SkyAlpha");
		public static readonly int	HorizonColor			= Shader.PropertyToID("_HorizonColor");
		public static readonly int	GradientFactor			= Shader.PropertyToID("_GradientFactor");
		public static readonly int	ShineFactor				= Shader.PropertyToID("_ShineFactor");
		public static readonly int	ScatteringIntensity		= Shader.PropertyToID("_ScatteringIntensity");
		public static readonly int	ScatteringHeightFalloff	= Shader.PropertyToID("_ScatteringHeightFalloff");
	}
}
