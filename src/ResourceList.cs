/*
 * Gathers the game's shared art and prefabs in one scene component. They are grouped into
 * serializable containers for icons, interface textures, title art, particles, materials and
 * ships, which show as nested sections in the inspector. On Awake the component becomes the
 * instance that getInstance returns, tints the interface textures, processes the icons and
 * publishes them through a static field. Other code reads fields straight from getInstance(), as
 * the meteor sound templates are read, so code that runs before this Awake sees null.
 */
using System;
using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// The scene's asset registry: art assigned in the editor to the object that also holds
    /// GameBehaviour. The scene's instance registers itself on Awake, where the UI textures and
    /// icons are tinted once.
    /// </summary>
    public class ResourceList : MonoBehaviour
    {
        public IconContainer Icons;
        public UiIcons Ui;
        public TitleTextures Title;
        public ParticlePrefabs Particles;
        public MaterialContainer Materials;
        public ShipPrefabs Ships;

        public Font FontMain;
        public Font FontTitles;
        public Font FontTitlesChinese;

        public Cubemap BlackCubemap;

        public Texture2D TextureCompanyLogo;
        public Texture2D TextureCrosshair;
        public Texture2D TextureBar;
        public Texture2D TextureBarBackground;
        public Texture2D TextureBarVertical;
        public Texture2D TextureBarVerticalBackground;
        public Texture2D TextureSlot;
        public Texture2D TextureTransform;
        public Texture2D TextureTickerArrowUp;
        public Texture2D TextureTickerArrowDown;
        public Texture2D TextureSelectionArrow;
        public Texture2D TextureMilestoneGauge;
        public Texture2D TextureMilestoneGaugeCompleted;
        public Texture2D OverlayRedAlert;
        public Texture2D OverlayYellowAlert;
        public Texture2D ChallengeCompleted;
        public Texture2D ChallengeNotCompleted;

        public GameObject PrefabPlanetSelectionScene;
        public GameObject PrefabSkydome;
        public GameObject PrefabActionRadius;
        public GameObject PrefabBlinkingLight;
        public GameObject PrefabHumanAnimations;
        public GameObject PrefabSignpostTextScene;
        public GameObject PrefabCable;
        public GameObject PrefabCableJoint;
        public GameObject PrefabCorridorDoor;
        /// <summary>
        /// Near and far templates whose filter components MeteorBehaviour copies or blends into its
        /// sounds by camera distance.
        /// </summary>
        public GameObject PrefabMeteorSoundEffectsNear;
        public GameObject PrefabMeteorSoundEffectsFar;
        public GameObject PrefabThunderSoundEffectsNear;
        public GameObject PrefabThunderSoundEffectsFar;
        public GameObject Thunder;

        // Indexed by corridor size; a size past the end uses the last one.
        public GameObject[] PrefabCorridorBase;
        public GameObject[] PrefabCorridorFloor;
        public GameObject[] PrefabCorridorTranslucent;
        public GameObject[] PrefabCorridorJoint;
        public GameObject[] PrefabCorridorJointBase;
        public GameObject[] PrefabCorridorFrame;
        public GameObject[] PrefabCorridorFrameBase;
        public GameObject[] PrefabPathFloor;
        public GameObject[] PrefabMeteors;

        /// <summary>
        /// The tinted icons, for code that has no instance at hand.
        /// </summary>
        public static IconContainer StaticIcons;

        /// <summary>
        /// Set by Awake. With more than one ResourceList the last one to wake wins, and this stays
        /// null until the first one does.
        /// </summary>
        private static ResourceList mInstance;

        private void Awake()
        {
            mInstance = this;

            // Runs before StaticIcons is set, so by the time the static field is filled, both the
            // interface textures and the icons have been processed.
            Ui.load();
            Icons.process();
            // Set only after Icons.process(), so readers get the processed icons; it stays unset
            // until some ResourceList wakes.
            StaticIcons = Icons;
        }

        public static ResourceList getInstance()
        {
            // Returns null until a ResourceList has woken, so callers in other Awake methods
            // depend on script execution order.
            return mInstance;
        }

        /// <summary>
        /// A texture from the resources, or null when there is none at the path.
        /// </summary>
        public static Texture2D loadTexture(string path)
        {
            // Resources.Load looks the path up under a Resources folder, with no file extension.
            return Resources.Load<Texture2D>(path);
        }
    }

    // GUI base icons
    [Serializable]
    public class UiIcons
    {
        public Texture2D Box;
        public Texture2D Scrollbar;
        public Texture2D ScrollbarBackground;
        public Texture2D Tooltip;

        public Texture2D BigBox;
        public Texture2D BigBoxInverted;
        public Texture2D Icon;
        public Texture2D IconBig;
        public Texture2D Button;
        public Texture2D ButtonHover;
        public Texture2D ButtonActive;
        public Texture2D ButtonHighlight;
        public Texture2D ButtonExtra;
        public Texture2D ButtonExtraHover;
        public Texture2D ButtonExtraActive;

        public Texture2D ButtonBig;
        public Texture2D ButtonBigHover;
        public Texture2D ButtonBigActive;
        public Texture2D ButtonBigHighlight;

        public Texture2D ButtonBigText;
        public Texture2D ButtonBigTextHover;
        public Texture2D ButtonBigTextActive;

        public Texture2D ButtonSwitch;
        public Texture2D ButtonSwitchHover;
        public Texture2D ButtonSwitchActive;

        /// <summary>
        /// Each listed field is overwritten with the result of Util.applyColor, so a second call
        /// would pass the tinted textures in again. ButtonActive, ButtonHighlight,
        /// ButtonExtraActive, Icon, IconBig, ButtonBigActive, ButtonBigHighlight,
        /// ButtonBigTextActive and ButtonSwitchActive keep the textures assigned in the editor.
        /// </summary>
        public void load()
        {
            BigBox = Util.applyColor(BigBox);
            BigBoxInverted = Util.applyColor(BigBoxInverted);
            Box = Util.applyColor(Box);
            Scrollbar = Util.applyColor(Scrollbar);
            ScrollbarBackground = Util.applyColor(ScrollbarBackground);
            Tooltip = Util.applyColor(Tooltip);
            Button = Util.applyColor(Button);
            ButtonHover = Util.applyColor(ButtonHover);
            ButtonExtra = Util.applyColor(ButtonExtra);
            ButtonExtraHover = Util.applyColor(ButtonExtraHover);
            ButtonBig = Util.applyColor(ButtonBig);
            ButtonBigHover = Util.applyColor(ButtonBigHover);
            ButtonBigText = Util.applyColor(ButtonBigText);
            ButtonBigTextHover = Util.applyColor(ButtonBigTextHover);
            ButtonSwitch = Util.applyColor(ButtonSwitch);
            ButtonSwitchHover = Util.applyColor(ButtonSwitchHover);
        }
    };

    [Serializable]
    public class TitleTextures
    {
        public Texture2D GameTitle;
        public Texture2D BackgroundRight;
        public Texture2D BackgroundLoadRight;
        public Texture2D BackgroundSettingsRight;
        public Texture2D BackgroundTopLeft;
        public Texture2D BackgroundBottomLeft;
    }

    [Serializable]
    public class ParticlePrefabs
    {
        public GameObject Sandstorm;
        public GameObject Blizzard;

        public GameObject Sparks;
        public GameObject SparksSmall;
        public GameObject Gun;
        public GameObject Engine;
        public GameObject ColonyEngine;
        public GameObject ColonyEngineSmall;
        public GameObject MeteorFlame;
        public GameObject MeteorSmoke;

        public GameObject ShatterDome;
        public GameObject ShatterCorridor;
    }

    [Serializable]
    public class MaterialContainer
    {
        public Material Terrain;
        public Material Sprite;
        public Material PlainColor;
        public Material Laser;
        public Material LinkLines;
        public Material SelectionExtruded;
        public Material SelectionStencil;
        public Material SelectionCharacters;
        public Material Cable;
        public Material Path;
        public Material CorridorOpaque;
        public Material CorridorBase;      // Use for export
        public Material CorridorTranslucent;
        public Material Skydome;
        public Material GuiLines;
        public Material ComponentUnderConstruction;
        public Material Liquid;
    }

    [Serializable]
    public class ShipPrefabs
    {
        public GameObject Colony;

        public GameObject[] ColonistSmall;
        public GameObject[] ColonistLarge;

        public GameObject[] VisitorSmallCivillian;
        public GameObject[] VisitorSmallMilitary;
        public GameObject[] VisitorLargeCivillian;
        public GameObject[] VisitorLargeMilitary;

        public GameObject[] MerchantSmall;
        public GameObject[] MerchantLarge;
    }
}
