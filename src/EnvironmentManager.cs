/*
 * Builds and runs a planet's sky, lighting and weather from the current planet definition. The
 * constructor creates copies of the environment parameters, sun flare, skydome, satellites and
 * environment particles, and destroy releases them. Each update moves a time-of-day indicator
 * forward, with 0 to 0.5 as day and 0.5 to 1 as night. It then places the particles, recomputes
 * the sun, lights and shader values, and updates wind, cloud cover and rain volume.
 * updateDayNightCycle interpolates a RenderParameters object and only pushes sky, ambient, light,
 * construction-light and cubemap values when they differ from the previous call's object; the two
 * objects are swapped at the end of each call. Serialization stores only time of day and wind.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Planetbase
{
	// Manager for managing and updating the terrain, skydome and environmental parameters.
	public class EnvironmentManager : Singleton<EnvironmentManager>
	{
		/// <summary>
		/// Amount of accumulated timeStep before updateDayNightCycle refreshes bloom, light
		/// direction and sky color again; the constructor also passes it as one of the wind
		/// indicator levels.
		/// </summary>
		public const float LightUpdatePeriod = 0.25f;

		/// <summary>
		/// Thunderstorm intensities above which the plain rain loop, or above 0.75 the heavy rain
		/// loop, is chosen as the ambient sound.
		/// </summary>
		private const float RainSoundThreshold = 0.5f;
		private const float HeavyRainSoundThreshold = 0.75f;

		/// <summary>
		/// Rain volume at the highest camera height ratio; updateRainVolume lerps from full volume
		/// down to this.
		/// </summary>
		private const float RainFadeFar = 0.3f;
	
		/// <summary>
		/// Length of the day half in scaled time units, set to DayHours * TimeScale; with 12 hours
		/// and a TimeScale of 30 it is 360.
		/// </summary>
		private float mDayTime;
		private float mNightTime;

		private Indicator mWindIndicator;
		private Indicator mCloudCoverIndicator;
		/// <summary>
		/// Value in 0..1; below 0.5 is day (see isDay), and update resets it to 0 when the night
		/// half completes.
		/// </summary>
		private Indicator mTimeIndicator;
	
		/// <summary>
		/// Per-unit change applied to the wind indicator, re-rolled whenever the countdown below
		/// drops under zero; the countdown starts at 0, so the first wind update re-rolls it.
		/// </summary>
		private float mWindOffset;
		private float mTimeToWindChange;
	
		/// <summary>
		/// Starts at the full period so that the first updateDayNightCycle, even one reached
		/// through setTimeOfDay or deserialize, does an interval update.
		/// </summary>
		private float mTimeSinceLightUpdate = LightUpdatePeriod;
	
		/// <summary>
		/// Double buffer: the current object is filled each call and compared against the previous
		/// one, then the two are swapped. The previous object is null before the first call and
		/// after deserialize.
		/// </summary>
		private RenderParameters mRenderParameters;
		private RenderParameters mPreviousRenderParameters;
		private ParticleSystemData mEnvironmentParticles;
		/// <summary>
		/// Emission rate read when the particles were created; the live rate is this scaled by
		/// storm intensity and starts at 0.
		/// </summary>
		private float mOriginalEmissionRate;
		/// <summary>
		/// -1 means no ambient loop is playing; updateAmbientSound only starts a loop in that
		/// state.
		/// </summary>
		private int mAmbientSoundId = -1;
		private bool mReflectionCubemapEnabled = true;
	
		private GameObject mSunFlare;
		private GameObject mEnvironmentParamatersObject;
		private GameObject mSkydome;
		/// <summary>
		/// Null when the planet has no satellites; holds every Renderer under each satellite, and
		/// destroy removes each one's root object.
		/// </summary>
		private List<Renderer> mSatelliteRenderers;
		private Material mSkydomeMaterial;
		private Material mSkydomeCloseMaterial;
		private EnvironmentParameters mEnvironmentParamaters;
		private PlanetDefinition mPlanetDefinition;
		private SoundDefinition mAmbientSoundDefinition;
	
		private Vector3 mWindDirection;
		private Light mLightComponent;

		/// <summary>
		/// The field initializer runs before the constructor body, so the day and night lengths use
		/// 30 unless it is changed later. It is only read in the constructor, so later changes do
		/// not alter them.
		/// </summary>
		public float TimeScale = 30.0f;

		public EnvironmentManager()
		{
			// Requires MainLight and the current planet to exist before this manager is built.
			mLightComponent = MainLight.getInstance().getLightComponent();
		
			mWindIndicator = new Indicator(StringList.get("wind"), ResourceList.StaticIcons.Wind, IndicatorType.Wind, 0.5f, 1.0f);
			mWindIndicator.setLevels(0.1f, LightUpdatePeriod, RainSoundThreshold, HeavyRainSoundThreshold);

			mCloudCoverIndicator = new Indicator(StringList.get("cloud_cover"), ResourceList.StaticIcons.CloudCover, IndicatorType.CloudCover, 0.0f, 1.0f);
			mTimeIndicator = new Indicator(StringList.get("time_of_day"), ResourceList.StaticIcons.Day, IndicatorType.Time, 0.0f, 1.0f);

			mPlanetDefinition = PlanetManager.getCurrentPlanet().getDefinition();
			// The copy belongs to this manager and is destroyed in destroy; all environment values
			// are read through its EnvironmentParameters component.
			mEnvironmentParamatersObject = UnityEngine.Object.Instantiate(mPlanetDefinition.EnvironmentParameters);
			mEnvironmentParamaters = mEnvironmentParamatersObject.GetComponent<EnvironmentParameters>();
		
			if(mPlanetDefinition.SunFlare != null)
			{
				mSunFlare = UnityEngine.Object.Instantiate(mPlanetDefinition.SunFlare);
			}
		
			mSkydome = UnityEngine.Object.Instantiate(ResourceList.getInstance().PrefabSkydome);
			mSkydome.name = "Skydome";
		
			// Per-instance copy, so the SetVector calls below do not change the shared asset; the
			// texture scale is set from the source asset.
			mSkydomeMaterial = UnityEngine.Object.Instantiate(ResourceList.getInstance().Materials.Skydome);
			mSkydomeMaterial.mainTextureScale = ResourceList.getInstance().Materials.Skydome.mainTextureScale;

			if(mPlanetDefinition.MaterialSkydomeClose != null)
			{
				mSkydomeCloseMaterial = UnityEngine.Object.Instantiate(mPlanetDefinition.MaterialSkydomeClose);
				mSkydomeCloseMaterial.mainTextureScale = mPlanetDefinition.MaterialSkydomeClose.mainTextureScale;
			}

			if(mPlanetDefinition.Satellites != null && mPlanetDefinition.Satellites.Length > 0)
			{
				mSatelliteRenderers = new List<Renderer>();

				for(int i = 0; i < mPlanetDefinition.Satellites.Length; ++i)
				{
					GameObject satellite = UnityEngine.Object.Instantiate(mPlanetDefinition.Satellites[i].Prefab);
					// Each satellite is placed along negative z at its configured distance, on the
					// skydome layer; its lighting is driven later through property blocks.
					satellite.transform.position = -Vector3.forward * mPlanetDefinition.Satellites[i].Distance;
					satellite.setLayerRecursive(Constants.LayerSkydome);
					mSatelliteRenderers.AddRange(satellite.GetComponentsInChildren<Renderer>());
				}
			}

			// The prefab is expected to have at least two children with Renderers: child 0 takes
			// the close material and child 1 takes the star material.
			GameObject cameraObject = mSkydome.transform.GetChild(0).gameObject;
			GameObject stars = mSkydome.transform.GetChild(1).gameObject;

			float starScale = 100000.0f;
			stars.transform.localScale = new Vector3(starScale, starScale, starScale);
			stars.GetComponent<Renderer>().material = mSkydomeMaterial;

			float scale = 50000.0f;
			cameraObject.transform.localScale = new Vector3(scale, scale, scale);
			cameraObject.GetComponent<Renderer>().material = mSkydomeCloseMaterial;

			// There's no close dome.
			if(mSkydomeCloseMaterial == null)
			{
				// The close dome's material is null in this case, so the object is hidden rather
				// than drawn.
				cameraObject.SetActive(false);
			}

			stars.GetComponent<Renderer>().material = mSkydomeMaterial;

			// Only fog mode is fixed here; density and color follow time of day in
			// setScatteringProperties.
			RenderSettings.fog = true;
			RenderSettings.fogMode = FogMode.ExponentialSquared;

			mWindDirection = new Vector3(1.0f, 0.0f, 0.0f);

			mDayTime = mPlanetDefinition.DayHours * TimeScale;
			mNightTime = mPlanetDefinition.NightHours * TimeScale;

			if(mEnvironmentParamaters.EnvironmentParticles != null)
			{
				mEnvironmentParticles = ParticleManager.getInstance().create(mEnvironmentParamaters.EnvironmentParticles);
				mOriginalEmissionRate = mEnvironmentParticles.getEmissionRate();
				// Rain starts off; updateEnvironmentParticles raises the rate only on planets with
				// thunderstorm risk.
				mEnvironmentParticles.setEmissionRate(0.0f);
			}
		}
	
		/// <summary>
		/// The order does not matter between steps, but every object created in the constructor is
		/// released here; without the material destroys the copies would outlive the manager.
		/// </summary>
		public override void destroy()
		{
			// Need to tidy up materials that we've created manually, as Unity will not destroy them.
			UnityEngine.Object.Destroy(mSkydomeMaterial);
			UnityEngine.Object.Destroy(mSkydomeCloseMaterial);

			if(mEnvironmentParticles != null)
			{
				ParticleManager.getInstance().destroy(mEnvironmentParticles);
			}

			UnityEngine.Object.Destroy(mEnvironmentParamatersObject);

			// The skydome must manually be deleted.
			UnityEngine.Object.Destroy(mSkydome);

			if(mSunFlare != null)
			{
				UnityEngine.Object.Destroy(mSunFlare);
			}
		
			if(mSatelliteRenderers != null)
			{
				for(int i = 0; i < mSatelliteRenderers.Count; ++i)
				{
					// Destroys the whole satellite instance through the renderer's root transform.
					UnityEngine.Object.Destroy(mSatelliteRenderers[i].transform.root.gameObject);
				}
			}
		}
	
		// Advances the day cycle and updates the terrain materials as well as the skydome material with the new parameters.
		public void update(float timeStep, bool forceUpdate = false)
		{
			// Day and night advance at different rates so each half lasts its own length. With
			// mDayTime 360, each time unit adds 1/720, so 0 to 0.5 takes 360 units. In the night
			// half, when increase returns true the value wraps to 0 and a new day starts.
			if(mTimeIndicator.getValue() < 0.5f)
			{
				mTimeIndicator.increase(timeStep / (mDayTime * 2.0f));
			}
			else if(mTimeIndicator.increase(timeStep / (mNightTime * 2.0f)))
			{
				mTimeIndicator.setValue(0.0f);
			}

			// Accumulates toward LightUpdatePeriod; updateDayNightCycle resets it after an
			// interval update.
			mTimeSinceLightUpdate += timeStep;

			// Particles are placed before lighting, and wind runs after; updateWind also re-aims
			// the particles from the new wind value.
			updateEnvironmentParticles();
			updateDayNightCycle();

			updateWind(timeStep);
			updateCloudCover();
			updateRainVolume();
		}

		private void updateEnvironmentParticles()
		{
			if(mEnvironmentParticles != null)
			{
				Transform cameraTransform = CameraManager.getInstance().getTransform();
				Vector3 flatForward = MathUtil.flatDirection(cameraTransform.forward);
				// Keeps the particles in front of the camera, 50 units ahead on the horizontal
				// plane and 20 units up, so rain always falls in view.
				mEnvironmentParticles.getGameObject().transform.position = cameraTransform.position + MathUtil.flatDirection(flatForward) * 50.0f + Vector3.up * 20.0f;

				if(PlanetManager.getCurrentPlanet().anyThunderstormRisk())
				{
					float stormIntensity = ThunderstormManager.getInstance().getStormIntensity();
					
					// The rain becomes more intense as the storm intensifies.
					mEnvironmentParticles.setEmissionRate(mOriginalEmissionRate * Mathf.Clamp01(stormIntensity * 4.0f - 2.0f));

					// Update the rain sound effect intensity.
					if(!DisasterManager.getInstance().anyInProgress())
					{
						// A refresh happens only when the required loop differs from the current
						// one, so a playing loop is not restarted every frame. Below the lower
						// threshold, only the plain rain loop is swapped out.
						if(stormIntensity > HeavyRainSoundThreshold)
						{
							if(mAmbientSoundDefinition != SoundList.getInstance().AmbientRainHeavy)
							{
								refreshAmbientSound();
							}
						}
						else if(stormIntensity > RainSoundThreshold)
						{
							if(mAmbientSoundDefinition != SoundList.getInstance().AmbientRain)
							{
								refreshAmbientSound();
							}
						}
						else if(mAmbientSoundDefinition == SoundList.getInstance().AmbientRain)
						{
							refreshAmbientSound();
						}
					}
				}
			}
		}

		/// <summary>
		/// Priority order is storm, then solar flare, then heavy rain, rain and the default
		/// ambience. Rain loops get their camera-based volume at once instead of waiting for the
		/// next update.
		/// </summary>
		private void updateAmbientSound()
		{
			if(mAmbientSoundId == -1)
			{
				if(DisasterManager.getInstance().getStormInProgress() != null)
				{
					playAmbientSound(SoundList.getInstance().AmbientSansdtorm);
				}
				else if(DisasterManager.getInstance().getSolarFlare().isInProgress())
				{
					playAmbientSound(SoundList.getInstance().AmbientSolarFlare);
				}
				else if(ThunderstormManager.getInstance().getStormIntensity() > HeavyRainSoundThreshold)
				{
					playAmbientSound(SoundList.getInstance().AmbientRainHeavy);
					updateRainVolume();
				}
				else if(ThunderstormManager.getInstance().getStormIntensity() > RainSoundThreshold)
				{
					playAmbientSound(SoundList.getInstance().AmbientRain);
					updateRainVolume();
				}
				else
				{
					playAmbientSound(SoundList.getInstance().Ambient);
				}
			}
		}

		private void playAmbientSound(SoundDefinition definition)
		{
			// The returned id is what later volume and fade calls address.
			mAmbientSoundId = AudioPlayer.getInstance().playLoop(definition, null);
			mAmbientSoundDefinition = definition;
		}

		private void stopAmbientSound()
		{
			// Fades rather than cuts the loop; the id is forgotten right away, so a new loop can
			// start while the old one fades.
			AudioPlayer.getInstance().fadeSound(mAmbientSoundId);
			mAmbientSoundId = -1;
			mAmbientSoundDefinition = null;
		}

		public void updateRainVolume()
		{
			// Only rain loops are scaled. A height ratio of 0 gives volume 1, 1 gives 0.3 and 0.5
			// gives 0.65; Mathf.Lerp clamps the ratio to 0..1.
			if(mAmbientSoundId != -1)
			{
				if(mAmbientSoundDefinition == SoundList.getInstance().AmbientRainHeavy ||
					mAmbientSoundDefinition == SoundList.getInstance().AmbientRain)
				{
					// As the player zooms out, there is too much rain which can seem off-putting, so cut it down by lowering the
					// volume of the rain according to the height of the camera.
					float cameraHeight = CameraManager.getInstance().getHeightRatio();
					float rainScale = Mathf.Lerp(1.0f, RainFadeFar, cameraHeight);

					AudioPlayer.getInstance().setVolume(mAmbientSoundId, rainScale);
				}
			}
		}
	
		/// <summary>
		/// Stopping first is required because updateAmbientSound does nothing while a loop is
		/// playing.
		/// </summary>
		public void refreshAmbientSound()
		{
			// Stop the current ambience playing, start a new one and update the volume.
			if(mAmbientSoundId != -1)
			{
				stopAmbientSound();
			}

			updateAmbientSound();
		}

		public void setTimeOfDay(float timeOfDay)
		{
			// Values outside 0..1 are clamped, and the lighting is recomputed immediately instead
			// of waiting for the next update.
			mTimeIndicator.setValue(Mathf.Clamp01(timeOfDay));
			updateDayNightCycle();
		}

		private void updateDayNightCycle()
		{
			float timeOfDay = mTimeIndicator.getValue();
			Vector3 cameraPosition = CameraManager.getInstance().getPosition();

			// Update shader properties on terrain material.
			Material terrainMaterial = TerrainGenerator.getInstance().getTerrainMaterial();
			Material backdropMaterial = TerrainGenerator.getInstance().getBackdropMaterial();
			// The camera position feeds the terrain and backdrop shaders every call, not only on
			// interval updates.
			Vector4 cameraPosition4 = new Vector4(cameraPosition.x, cameraPosition.y, cameraPosition.z, 1.0f);
			terrainMaterial.SetVector(ShaderProperty.CameraPos, cameraPosition4);
			backdropMaterial.SetVector(ShaderProperty.CameraPos, cameraPosition4);

			// Figure out interpolated render settings.
			if(mRenderParameters == null)
			{
				mRenderParameters = new RenderParameters();
			}

			// Fills the current buffer from the environment parameters at this time of day; every
			// later change check compares it with the previous buffer.
			mRenderParameters.update(mEnvironmentParamaters, mTimeIndicator.getValue());

			// Calculate the sun vector and set it as a shader property.
			Vector3 sunVector = calculateSunVector(timeOfDay, -12.5f, mRenderParameters.getMaxVerticalAngle());
			Vector4 sunVector4 = new Vector4(sunVector.x, sunVector.y, sunVector.z, 1.0f);
			terrainMaterial.SetVector(ShaderProperty.SunVector, sunVector4);
			backdropMaterial.SetVector(ShaderProperty.SunVector, sunVector4);
			mSkydomeMaterial.SetVector(ShaderProperty.SunVector, sunVector4);

			// Set it as a global vector too.
			Shader.SetGlobalColor(ShaderProperty.SunVector, sunVector4);
		
			// We also need to be able to update the sun flare when the time of day changes and keep it looking like it's
			// pointing to the right place.
			updateSunFlare(sunVector);
		
			// Make the satellite orbit around the planet much further away - it should follow the sun.
			if(mSatelliteRenderers != null)
			{
				// Satellites use a 0-degree low end. At night the y and z components are negated
				// so the satellite stays opposite the sun, and doubling y stretches the path
				// vertically.
				Vector3 sunNormal = calculateSunVector(timeOfDay, 0.0f, mRenderParameters.getMaxVerticalAngle());
				float satelliteDistance = 20000.0f;
				Vector3 reflectorPosition = sunNormal * satelliteDistance;

				if(mTimeIndicator.getValue() > 0.5f)
				{
					reflectorPosition = new Vector3(sunNormal.x, -sunNormal.y, -sunNormal.z) * satelliteDistance;
				}
				
				// Elongate satellite orbit vertically.
				reflectorPosition.y *= 2.0f;
				
				for(int i = 0; i < mSatelliteRenderers.Count; ++i)
				{
					// GetPropertyBlock first keeps any values already on the renderer; only the
					// ambient and sun position entries are overwritten.
					MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
					mSatelliteRenderers[i].GetPropertyBlock(propertyBlock);
					propertyBlock.SetFloat(ShaderProperty.AmbientLight, 0.02f);
					propertyBlock.SetVector(ShaderProperty.SunPos, reflectorPosition);
					mSatelliteRenderers[i].SetPropertyBlock(propertyBlock);
				}
			}

			// Needed for the clouds to be populated correctly at sunset and dawn.
			if(mSkydomeCloseMaterial != null)
			{
				// The offset scrolls four texture widths per full day, so it is 1.0 at a time of
				// 0.25.
				mSkydomeCloseMaterial.mainTextureOffset = new Vector2(timeOfDay * 4.0f, 0.0f);
			}

			// Update the sky.
			if(mRenderParameters.haveSkySettingsChanged(mPreviousRenderParameters))
			{
				TimeParameters timeParameters = mRenderParameters.getTimeParameters();

				// Set the sky color on the liquid material.
				Material liquidMaterial = TerrainGenerator.getInstance().getLiquidMaterial();
				if(liquidMaterial != null)
				{
					liquidMaterial.SetColor(ShaderProperty.SkyColor, timeParameters.SkyColor);
				}
			
				setScatteringProperties(terrainMaterial, timeParameters);
				setScatteringProperties(backdropMaterial, timeParameters);
				setSkydomeProperties(mSkydomeMaterial, timeParameters);
			}
		
			// Update render settings.
			if(mRenderParameters.haveRenderSettingsChanged(mPreviousRenderParameters))
			{
				TimeParameters timeParameters = mRenderParameters.getTimeParameters();

				RenderSettings.ambientLight = timeParameters.AmbientLight;
			}

			// Update light.
			if(mRenderParameters.hasLightChanged(mPreviousRenderParameters))
			{
				TimeParameters timeParameters = mRenderParameters.getTimeParameters();
			
				mLightComponent.color = timeParameters.LightColor;
				mLightComponent.intensity = timeParameters.LightIntensity;
			
				// See if we need to enable or disable soft shadows after a day/night transition.
				bool softShadows = ExtraQualitySettings.getQualityLevelSettings().SunSoftShadows;
				// The shadow type switches only when the quality setting allows soft shadows: soft
				// by day, hard by night.
				if(softShadows)
				{
					LightShadows lightShadows = isDay() ? LightShadows.Soft : LightShadows.Hard;
					if(mLightComponent.shadows != lightShadows)
					{
						mLightComponent.shadows = lightShadows;
					}
				}

				// Runs after the light is set so that thunderstorm dimming can scale the new
				// intensity.
				updateSkyColor();

				Shader.SetGlobalColor(ShaderProperty.SunLightColor, mLightComponent.color * mLightComponent.intensity);
				Shader.SetGlobalColor(ShaderProperty.AmbientLightColor, timeParameters.AmbientLight);
			}

			// Dim the light while a storm is in progress.
			Disaster storm = DisasterManager.getInstance().getStormInProgress();
			if(storm != null)
			{
				TimeParameters timeParameters = mRenderParameters.getTimeParameters();
				// This overrides the intensity set above: a storm intensity of 0.6 leaves 70% of
				// the base light.
				mLightComponent.intensity = timeParameters.LightIntensity * (1.0f - storm.getIntensity() * 0.5f);
			}

			// The solar flare causes the scene to fade into an artificial whiteness.
			SolarFlare solarFlare = DisasterManager.getInstance().getSolarFlare();
			if(solarFlare.isInProgress())
			{
				TimeParameters timeParameters = mRenderParameters.getTimeParameters();
				// The flare brightens the light in proportion to its intensity and the planet's
				// flare scale, and tints it toward white by the same intensity.
				mLightComponent.intensity = timeParameters.LightIntensity + solarFlare.getIntensity() * PlanetManager.getCurrentPlanet().getFlareScale() * 0.5f;
				mLightComponent.color = Color.Lerp(timeParameters.LightColor, Color.white, solarFlare.getIntensity());
			}
		
			// Update construction lights globally.
			if(mRenderParameters.haveConstructionLightsChanged(mPreviousRenderParameters))
			{
				Construction.setAllLightsEnabled(mRenderParameters.areConstructionLightsEnabled());
			}
		
			// Update the reflection cubemap after a day/night transition.
			if(mReflectionCubemapEnabled && mRenderParameters.hasReflectionCubemapChanged(mPreviousRenderParameters))
			{
				Shader.SetGlobalTexture(ShaderProperty.ReflectionCube, mRenderParameters.getReflectionCubemap());
			}

			bool isIntervalUpdate = mTimeSinceLightUpdate >= LightUpdatePeriod;

			// Light direction, bloom and cloud-adjusted sky color only refresh every
			// LightUpdatePeriod of accumulated time.
			if(isIntervalUpdate)
			{
				mTimeSinceLightUpdate = 0.0f;

				terrainMaterial.SetFloat(ShaderProperty.BloomFactor, mEnvironmentParamaters.BloomFactor);

				updateLightPosition(timeOfDay);
				updateSkyColor();
			}

			// Swap render parameter objects to avoid allocations.
			RenderParameters temp = mPreviousRenderParameters;
			mPreviousRenderParameters = mRenderParameters;
			mRenderParameters = temp;
		}

		// Sets the skydome close material, light and liquid colors based on cloudiness.
		private void updateSkyColor()
		{
			// Reads the current buffer, so it must be called within updateDayNightCycle before the
			// swap.
			TimeParameters timeParameters = mRenderParameters.getTimeParameters();

			if(mSkydomeCloseMaterial != null)
			{
				bool anyThunderstormRisk = PlanetManager.getCurrentPlanet().anyThunderstormRisk();

				mSkydomeCloseMaterial.color = timeParameters.HorizonColor;

				// Stays at 1, full cloud, on planets with no thunderstorm risk. Otherwise it is
				// Clamp01(s * 2 - 0.5): 0 up to s = 0.25, 0.5 at s = 0.5 and 1 from s = 0.75.
				float stormIntensity = 1.0f;
				if(anyThunderstormRisk)
				{
					stormIntensity = Mathf.Clamp01(ThunderstormManager.getInstance().getStormIntensity() * 2.0f - 0.5f);

					// Blends light and ambient toward their CloudyLightScale-scaled values as the
					// clouds thicken.
					mLightComponent.intensity = Mathf.Lerp(timeParameters.LightIntensity, timeParameters.LightIntensity * mEnvironmentParamaters.CloudyLightScale, stormIntensity);
					RenderSettings.ambientLight = timeParameters.AmbientLight * Mathf.Lerp(1.0f, mEnvironmentParamaters.CloudyLightScale, stormIntensity);
				}

				// The check skips close-dome materials whose shader has no cloud factor.
				if(mSkydomeCloseMaterial.HasProperty(ShaderProperty.CloudFactor))
				{
					mSkydomeCloseMaterial.SetFloat(ShaderProperty.CloudFactor, stormIntensity);
				}

				Material liquidMaterial = TerrainGenerator.getInstance().getLiquidMaterial();
				if(liquidMaterial != null)
				{
					Color liquidSkyColor = timeParameters.SkyColor;
					if(anyThunderstormRisk)
					{
						// Invert cloud reflection - i.e. reflect less clouds, not more.
						liquidSkyColor.a = Mathf.Lerp(1.0f, mEnvironmentParamaters.CloudyReflectionScale, stormIntensity);
					}

					liquidMaterial.SetColor(ShaderProperty.SkyColor, liquidSkyColor);
				}
			}
		}

		private void updateSunFlare(Vector3 sunDirection)
		{
			// The flare shows only by day. It sits 4500 units from the camera's ground position
			// along the sun direction and faces back toward the scene.
			if(mSunFlare != null)
			{
				if(isDay())
				{
					if(mSunFlare.activeSelf == false)
					{
						mSunFlare.SetActive(true);
					}

					Vector3 cameraPosition = CameraManager.getInstance().getPosition();
					cameraPosition.y = 0.0f;

					mSunFlare.transform.position = cameraPosition + sunDirection * 4500.0f;
					mSunFlare.transform.forward = -sunDirection;
				}
				else
				{
					if(mSunFlare.activeSelf == true)
					{
						mSunFlare.SetActive(false);
					}
				}
			}
		}
	
		public void setReflectionCubemapEnabled(bool reflectionCubemapEnabled)
		{
			mReflectionCubemapEnabled = reflectionCubemapEnabled;

			if(mReflectionCubemapEnabled)
			{
				// Re-applies the cubemap for the current time of day when reflections are turned
				// back on.
				Shader.SetGlobalTexture(ShaderProperty.ReflectionCube, getReflectionCubemap());
			}
			else
			{
				Shader.SetGlobalTexture(ShaderProperty.ReflectionCube, ResourceList.getInstance().BlackCubemap);
			}
		}
		
		private void setHorizonProperties(Material material, TimeParameters timeParameters)
		{
			material.SetTexture(ShaderProperty.SunRampTex, mEnvironmentParamaters.SunRamp);
			material.SetColor(ShaderProperty.SkyColor, timeParameters.SkyColor);
			material.SetColor(ShaderProperty.HorizonColor, timeParameters.HorizonColor);
			material.SetFloat(ShaderProperty.GradientFactor, timeParameters.GradientFactor);
			// The shine factor is 1 in the day half and 0 at night.
			material.SetFloat(ShaderProperty.ShineFactor, mTimeIndicator.getValue() < 0.5f ? 1.0f : 0.0f);
		}
	
		private void setScatteringProperties(Material material, TimeParameters timeParameters)
		{
			setHorizonProperties(material, timeParameters);
			// Fog is global, so each call with terrain or backdrop rewrites the same fog values
			// from the same time parameters.
			RenderSettings.fogDensity = timeParameters.ScatteringIntensity;
			RenderSettings.fogColor = timeParameters.HorizonColor;
			material.SetFloat(ShaderProperty.ScatteringIntensity, timeParameters.ScatteringIntensity);
			material.SetFloat(ShaderProperty.ScatteringHeightFalloff, timeParameters.ScatteringHeightFalloff);
		}
	
		private void setSkydomeProperties(Material material, TimeParameters timeParameters)
		{
			setHorizonProperties(material, timeParameters);

			Texture2D skyTexture = timeParameters.SkyTexture;
			if(skyTexture == null)
			{
				// Falls back to a black texture when a time entry has no sky texture, so the
				// skydome never keeps an old texture.
				skyTexture = Texture2D.blackTexture;
			}

			material.mainTexture = skyTexture;
		}
	
		// Oscillate the sun between two extremes at given angles - think like a pendulum.
		private Vector3 calculateSunVector(float timeOfDay, float minAngle, float maxAngle)
		{
			// Folds time into 0..1. By day it sweeps from the low end at 0, to the high point at
			// 0.25, to the mirrored low end near 0.5. By night it runs back the same path: 0.75 is
			// the high point again and 0.99 gives 0.02, near the starting low end.
			float foldedTime = (timeOfDay % 0.5f) * 2.0f;
			if(timeOfDay > 0.5f)
			{
				foldedTime = 1.0f - foldedTime;
			}
		
			Quaternion maxAngleQuaternion = Quaternion.Euler(maxAngle, 0.0f, 0.0f);
			// The low end is turned 90 degrees in yaw from the high point's plane. Negating its x
			// and z in the final slerp puts the day's other end on the opposite side.
			Quaternion minAngleQuaternion = Quaternion.Euler(0.0f, -90.0f, 0.0f) * Quaternion.Euler(minAngle, 0.0f, 0.0f);

			Vector3 maxSunVector = -(maxAngleQuaternion * Vector3.forward).normalized;
			Vector3 minSunVector = -(minAngleQuaternion * Vector3.forward).normalized;

			if(foldedTime < 0.5f)
			{
				return Vector3.Slerp(minSunVector, maxSunVector, foldedTime * 2.0f);
			}

			return Vector3.Slerp(maxSunVector, new Vector3(-minSunVector.x, minSunVector.y, -minSunVector.z), (foldedTime - 0.5f) * 2.0f);
		}
	
		private void updateLightPosition(float timeOfDay)
		{
			float lightAngle = mEnvironmentParamaters.TwilightParameters.LightVerticalAngle;
			// The light points opposite the sun vector, using the twilight vertical angle as its
			// low end.
			Vector3 sunVector = -calculateSunVector(timeOfDay, lightAngle, mRenderParameters.getMaxVerticalAngle());
			mLightComponent.gameObject.transform.forward = sunVector;
		}
	
		private void updateWind(float timeStep)
		{
			// Planets without atmosphere keep the wind at 0; a sandstorm or blizzard pins it at 1.
			if(PlanetManager.getCurrentPlanet().getAtmosphereDensity() != Planet.Quantity.None)
			{
				if(DisasterManager.getInstance().getSandstorm().isInProgress())
				{
					mWindIndicator.setValue(1.0f);
				}
				else if(DisasterManager.getInstance().getBlizzard().isInProgress())
				{
					mWindIndicator.setValue(1.0f);
				}
				else // Otherwise work out the wind.
				{
					mTimeToWindChange -= timeStep;
					if(mTimeToWindChange < 0.0f)
					{
						// Re-rolls every 10 to 20 time units. The ranges lean downward below 0.2
						// and upward above 0.8, so calm and strong winds tend to persist.
						mTimeToWindChange = UnityEngine.Random.Range(10.0f, 20.0f);

						// Bias the wind change so that the wind tends to stay in its current range of low or high.
						if(mWindIndicator.getValue() < 0.2f)
						{
							mWindOffset = UnityEngine.Random.Range(-0.025f, 0.015f);
						}
						else if(mWindIndicator.getValue() > 0.8f)
						{
							mWindOffset = UnityEngine.Random.Range(-0.015f, 0.025f);
						}
						else
						{
							mWindOffset = UnityEngine.Random.Range(-0.025f, 0.025f);
						}
					
						// Small horizontal jitter, then normalizing, keeps the direction unit
						// length while it drifts.
						mWindDirection += MathUtil.randFlatVector(0.1f);
						mWindDirection.Normalize();
					}
				
					// An offset of 0.02 over 15 time units moves the wind by 0.3, clamped to 0..1.
					mWindIndicator.setValue(Mathf.Clamp01(mWindIndicator.getValue() + mWindOffset * timeStep));

					updateParticleDirection();
				}
			}
			else
			{
				mWindIndicator.setValue(0.0f);
			}
		}
	
		private void updateParticleDirection()
		{
			if(mEnvironmentParticles != null)
			{
				Vector3 direction = mWindDirection;
				// Stronger wind tilts the emitter: a wind of 1 along (1,0,0) gives a 45-degree
				// direction. The yaw is then turned a further -90 degrees.
				direction.y += mWindIndicator.getValue();
				direction.Normalize();

				Transform transform = mEnvironmentParticles.getGameObject().transform;
				transform.forward = direction;
				transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y - 90.0f, transform.eulerAngles.z);
			}
		}
	
		private void updateCloudCover()
		{
			// Only planets with variable light track clouds; otherwise the indicator keeps its
			// last value, which starts at 0.
			if(isCloudCoverIndicatorVisible())
			{
				mCloudCoverIndicator.setValue(ThunderstormManager.getInstance().getStormIntensity());
			}
		}

		public void serialize(XmlNode rootNode, string name)
		{
			XmlNode node = Serialization.createNode(rootNode, name);
			// Only time and wind are saved; wind offset, direction and cloud cover start fresh
			// after loading.
			Serialization.serializeFloat(node, "time-of-day", mTimeIndicator.getValue());
			Serialization.serializeFloat(node, "wind-indicator", mWindIndicator.getValue());
		}

		public void deserialize(XmlNode node)
		{
			mTimeIndicator.setValue(Serialization.deserializeFloat(node["time-of-day"]));
			mWindIndicator.setValue(Serialization.deserializeFloat(node["wind-indicator"]));
			// Clears the previous buffer before recomputing, so the next comparison has no earlier
			// frame to match against.
			mPreviousRenderParameters = null;
			updateDayNightCycle();
		}

		public Color getDomeTint()
		{
			return mEnvironmentParamaters.DomeTint;
		}
		
		public float getTimeOfDay()
		{
			return mTimeIndicator.getValue();
		}
		
		public bool isWindIndicatorVisible()
		{
			return PlanetManager.getCurrentPlanet().getAtmosphereDensity() != Planet.Quantity.None;
		}
		
		public Indicator getWindIndicator()
		{
			return mWindIndicator;
		}

		public bool isCloudCoverIndicatorVisible()
		{
			return PlanetManager.getCurrentPlanet().getLightAmount() == Planet.Quantity.Variable;
		}
		
		public Indicator getCloudCoverIndicator()
		{
			return mCloudCoverIndicator;
		}
		
		public Vector3 getWindDirection()
		{
			return mWindDirection;
		}
		
		public Vector3 getSunDirection()
		{
			return MainLight.getInstance().getGameObject().transform.forward;
		}
		
		public Indicator getTimeIndicator()
		{
			return mTimeIndicator;
		}
		
		public bool isDay()
		{
			return mTimeIndicator.getValue() < 0.5f;
		}

		public float getLightAmount()
		{
			// Multiplies in dimming from the sandstorm, blizzard and clouds. With an interpolator
			// of 0, a sandstorm of 0.5 and cloud of 0.5, the result is 1 × 0.5 × 0.67 = 0.335.
			float lightAmount = 1.0f - RenderParameters.getLightInterpolator(mTimeIndicator.getValue());

			Sandstorm sandstorm = DisasterManager.getInstance().getSandstorm();
			if(sandstorm.isInProgress())
			{
				lightAmount *= 1.0f - sandstorm.getIntensity();
			}

			Blizzard blizzard = DisasterManager.getInstance().getBlizzard();
			if(blizzard.isInProgress())
			{
				lightAmount *= 1.0f - blizzard.getIntensity();
			}

			lightAmount *= 1.0f - mCloudCoverIndicator.getValue() * 0.66f;
			
			return Mathf.Clamp01(lightAmount);
		}

		public float getDomeLightIntensity()
		{
			return mEnvironmentParamaters.DomeLightIntensity;
		}

		public float getDomeLightHeight()
		{
			return mEnvironmentParamaters.DomeLightHeight;
		}

		public float getDomeLightRange()
		{
			return mEnvironmentParamaters.DomeLightRange;
		}

		public Color getDomeLightColor()
		{
			return mEnvironmentParamaters.DomeLightColor;
		}
		
		public float getTerrainTileSize()
		{
			return mEnvironmentParamaters.TerrainTileSize;
		}
		
		public Cubemap getReflectionCubemap()
		{
			// Falls back to the previous buffer because the current one is null right after a
			// swap. Needs updateDayNightCycle to have run once, or both are null.
			if(mRenderParameters != null)
			{
				return mRenderParameters.getReflectionCubemap();
			}

			return mPreviousRenderParameters.getReflectionCubemap();
		}

		public float getTime1Day()
		{
			// Full cycle length in scaled time units, the day length plus the night length.
			return mDayTime + mNightTime;
		}

		public float getDayTime()
		{
			return mDayTime;
		}

		public float getNightTime()
		{
			return mNightTime;
		}
	}
}
