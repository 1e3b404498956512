/*
 * Holds one global selection as static state: the selected object, an optional link target, and
 * every helper object, material and mesh built to show them. select decides whether the previous
 * selection becomes a link target for the new one, then rebuilds the visuals by clearing and
 * re-adding outlines, a link line and an action-radius marker. Outlines come in two forms: skinned
 * meshes get their material swapped for a tinted outline copy, while other meshes get a cloned
 * outline and stencil pair parented under the original. The query methods answer menu and button
 * state for the current selection.
 */
namespace Planetbase
{
	public class Selection
	{
		public Selection()
		{
		}
		
		/// <summary>
		/// Instantiated outline and stencil materials, owned here and destroyed together in
		/// clearSelectionOutlines.
		/// </summary>
		static ObjectList<UnityEngine.Material> mMaterials = new ObjectList<UnityEngine.Material>();
		/// <summary>
		/// Meshes produced by smoothRecursive, collected so clearSelectionOutlines can destroy
		/// them.
		/// </summary>
		static ObjectList<UnityEngine.Mesh> mMeshes = new ObjectList<UnityEngine.Mesh>();
		static Selectable mSelected = null;
		/// <summary>
		/// Previously selected module kept highlighted when the next selection can link to it; null
		/// when no link is offered.
		/// </summary>
		static Selectable mLinkTarget = null;
		/// <summary>
		/// Every helper object built for the current visuals: outline containers, the link line and
		/// the action-radius marker.
		/// </summary>
		static System.Collections.Generic.List<UnityEngine.GameObject> mSelectionObjects = new System.Collections.Generic.List<UnityEngine.GameObject>();
		
		/// <summary>
		/// Replaces the selection. When both the old and new selections are modules that
		/// Connection.canLink accepts, the old one becomes the link target and stays selected;
		/// otherwise the old selection and any link target are deselected. Visuals are then rebuilt
		/// from scratch.
		/// </summary>
		public static void select(Selectable selectable)
		{
			if(mSelected != null)
			{
				Module moduleSelected = mSelected as Module;
				Module moduleSelectable = selectable as Module;
				
				if(moduleSelected != null &&
					moduleSelectable != null &&
					Connection.canLink(moduleSelected, moduleSelectable))
				{
					// A link target from an earlier link that is not the new selection is
					// deselected before being replaced.
					if(mLinkTarget != null && mLinkTarget != selectable)
					{
						mLinkTarget.setSelected(false);
					}
					mLinkTarget = mSelected;
				}
			}
			
			// Right after a new link mSelected equals mLinkTarget, so the previous selection keeps
			// its selected flag; the block is also skipped when both are null, as after clear.
			if(mSelected != mLinkTarget)
			{
				mSelected.setSelected(false);
				
				if(mLinkTarget != null)
				{
					mLinkTarget.setSelected(false);
					mLinkTarget = null;
				}
			}
			
			mSelected = selectable;
			
			clearSelectionOutlines();
			addSelectionOutlines(mSelected, null);
			
			if(mLinkTarget != null)
			{
				// Arguments are swapped here: the link target gets outlined and the line runs from
				// it toward the new selection.
				addSelectionOutlines(mLinkTarget, mSelected);
			}
			
			float actionRadius = selectable.getActionRadius();
			if(actionRadius > 0f)
			{
				addActionRadius(selectable, actionRadius);
			}
		}
		
		/// <summary>
		/// Only acts when the given object is the current selection; the link target is deselected,
		/// while the selected object's own flag is not touched here.
		/// </summary>
		public static void deSelect(Selectable selectable)
		{
			if(mSelected == selectable)
			{
				if(mLinkTarget != null)
				{
					mLinkTarget.setSelected(false);
				}
				mSelected = null;
				mLinkTarget = null;
				
				clearSelectionOutlines();
			}
		}
		
		public static void clear()
		{
			if(mSelected != null)
			{
				mSelected.setSelected(false);
			}
			
			mSelected = null;
			mLinkTarget = null;
			
			clearSelectionOutlines();
		}
		
		/// <summary>
		/// Recycles and destroys the selected object, then clear resets state and removes the
		/// visuals.
		/// </summary>
		public static void deleteSelected()
		{
			if(mSelected != null)
			{
				mSelected.recycle();
				mSelected.destroy();
			}
			
			clear();
		}
		
		public static bool isLinkable()
		{
			return mLinkTarget != null;
		}
		
		public static Selectable getSelected()
		{
			return mSelected;
		}
		
		public static Selectable getLinkTarget()
		{
			return mLinkTarget;
		}
		
		public static Construction getSelectedConstruction()
		{
			return mSelected as Construction;
		}
		
		public static Buildable getSelectedBuildable()
		{
			return mSelected as Buildable;
		}
		
		public static bool isDeleteable(out bool buttonEnabled)
		{
			// Assigned first because the out parameter must be set even when mSelected is null and
			// the call below is skipped.
			buttonEnabled = false;
			return mSelected != null && mSelected.isDeleteable(out buttonEnabled);
		}
		
		public static bool isActionMenuEnabled()
		{
			return mSelected != null && mSelected.isActionMenuEnabled();
		}
		
		public static bool isEditable()
		{
			return mSelected != null && mSelected.isEditable();
		}
		
		/// <summary>
		/// Returns true when the selected buildable can be disabled; buttonEnable is true when it
		/// is currently disabled, so the button offers turning it back on.
		/// </summary>
		public static bool canBeDisabled(out bool buttonEnable)
		{
			Buildable buildable = getSelectedBuildable();
			buttonEnable = false;
			
			if(buildable != null &&
				buildable.canBeDisabled())
			{
				buttonEnable = !buildable.isEnabled();
				return true;
			}
			return false;
		}
		
		public static bool canBeLocked(out bool buttonLock)
		{
			// Locking is never offered: both results are always false.
			buttonLock = false;
			return false;
		}
		
		public static bool hasPriorityControls(out bool buttonHighPriority)
		{
			Buildable buildable = getSelectedBuildable();
			buttonHighPriority = false;
			
			if(buildable != null &&
				buildable.hasPriorityControls(out buttonHighPriority))
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Rebuilds outlines, link line and action radius for the current selection without
		/// changing which object is selected.
		/// </summary>
		public static void refreshOutlines()
		{
			clearSelectionOutlines();

			if(mSelected != null)
			{
				addSelectionOutlines(mSelected, null);

				if(mLinkTarget != null)
				{
					addSelectionOutlines(mLinkTarget, mSelected);
				}

				float actionRadius = mSelected.getActionRadius();
				if(actionRadius > 0f)
				{
					addActionRadius(mSelected, actionRadius);
				}
			}
		}
		
		/// <summary>
		/// Builds outline visuals for one selectable and, when linkTarget is given, a connecting
		/// line; every created object, material and mesh is registered in the static lists so the
		/// next clear removes it.
		/// </summary>
		static void addSelectionOutlines(Selectable selectable, Selectable linkTarget)
		{
			ResourceList resourceList = ResourceList.getInstance();
			
			UnityEngine.GameObject selectionModel = selectable.getSelectionModel();
			if(selectionModel != null)
			{
				if(selectable.useExtrudedSelection())
				{
					// Extruded path: each skinned renderer keeps its object but has its material
					// replaced by an outline copy that reuses the original texture.
					UnityEngine.SkinnedMeshRenderer[] previousSkinnedMeshRenderers =
						selectionModel.GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>();
					for(int previousSkinnedMeshRendererIndex = 0;
						previousSkinnedMeshRendererIndex < previousSkinnedMeshRenderers.Length;
						++previousSkinnedMeshRendererIndex)
					{
						UnityEngine.Renderer previousSkinnedMeshRenderer =
							previousSkinnedMeshRenderers[previousSkinnedMeshRendererIndex];
						UnityEngine.Material originalMaterial =
							previousSkinnedMeshRenderer.material;
						UnityEngine.Material outlineMaterial =
							UnityEngine.Object.Instantiate(resourceList.Materials.SelectionCharacters);
						mMaterials.add(outlineMaterial);
						outlineMaterial.color = GuiStyles.UiColorSelection;
						outlineMaterial.mainTexture = originalMaterial.mainTexture;

						// The three tint blocks run in order, so a later match overwrites the
						// TintTex and tint colours set by an earlier one. For example, a material
						// with only EmissionColor and ColorEmissionTex ends with TintR equal to
						// its emission colour and TintG and TintB white.
						if(originalMaterial.HasProperty(UnityEngine.ShaderProperty.SkinTint) &&
							originalMaterial.HasProperty(UnityEngine.ShaderProperty.TintTex))
						{
							outlineMaterial.SetTexture(UnityEngine.ShaderProperty.TintTex,
								originalMaterial.GetTexture(UnityEngine.ShaderProperty.TintTex));
							outlineMaterial.SetColor(UnityEngine.ShaderProperty.TintR,
								originalMaterial.GetColor(UnityEngine.ShaderProperty.SkinTint));
							outlineMaterial.SetColor(UnityEngine.ShaderProperty.TintG,
								originalMaterial.GetColor(UnityEngine.ShaderProperty.HairTint));
							outlineMaterial.SetColor(UnityEngine.ShaderProperty.TintB,
								originalMaterial.GetColor(UnityEngine.ShaderProperty.HatTint));
						}
						
						if(originalMaterial.HasProperty(UnityEngine.ShaderProperty.EmissionColor) &&
							originalMaterial.HasProperty(UnityEngine.ShaderProperty.ColorEmissionTex))
						{
							outlineMaterial.SetTexture(UnityEngine.ShaderProperty.TintTex,
								originalMaterial.GetTexture(UnityEngine.ShaderProperty.ColorEmissionTex));
							outlineMaterial.SetColor(UnityEngine.ShaderProperty.TintR,
								originalMaterial.GetColor(UnityEngine.ShaderProperty.EmissionColor));
							outlineMaterial.SetColor(UnityEngine.ShaderProperty.TintG,
								UnityEngine.Color.white);
							outlineMaterial.SetColor(UnityEngine.ShaderProperty.TintB,
								UnityEngine.Color.white);
						}
						
						if(originalMaterial.HasProperty(UnityEngine.ShaderProperty.PrimaryTint) &&
							originalMaterial.HasProperty(UnityEngine.ShaderProperty.TintTex))
						{
							outlineMaterial.SetTexture(UnityEngine.ShaderProperty.TintTex,
								originalMaterial.GetTexture(UnityEngine.ShaderProperty.TintTex));
							outlineMaterial.SetColor(UnityEngine.ShaderProperty.TintR,
								originalMaterial.GetColor(UnityEngine.ShaderProperty.PrimaryTint));
							if(originalMaterial.HasProperty(UnityEngine.ShaderProperty.SecondaryTint))
							{
								outlineMaterial.SetColor(UnityEngine.ShaderProperty.TintG,
									originalMaterial.GetColor(UnityEngine.ShaderProperty.SecondaryTint));
							}
							outlineMaterial.SetColor(UnityEngine.ShaderProperty.TintB,
								UnityEngine.Color.white);
						}
						
						outlineMaterial.SetFloat(UnityEngine.ShaderProperty.OutlineWidth,
							selectable.getOutlineWidth());
						// Keeps a reference to the original material on a MaterialComponent before
						// the renderer is switched to the outline material.
						MaterialComponent materialComponent =
							previousSkinnedMeshRenderer.gameObject.AddComponent<MaterialComponent>();
						materialComponent.setMaterial(originalMaterial);
						previousSkinnedMeshRenderer.material = outlineMaterial;
					}
					
					// Smoothed meshes go into mMeshes so the next clear destroys them.
					selectable.getSelectionModel().smoothRecursive(mMeshes);
				}
				else
				{
					// Other models: every mesh filter in the hierarchy, nested ones included, gets
					// its own outline and stencil pair.
					UnityEngine.MeshFilter[] previousMeshFilters = selectionModel.GetComponentsInChildren<UnityEngine.MeshFilter>();
					if(previousMeshFilters != null)
					{
						for(int previousMeshFilterIndex = 0; previousMeshFilterIndex < previousMeshFilters.Length; ++previousMeshFilterIndex)
						{
							UnityEngine.GameObject previousGameObject = previousMeshFilters[previousMeshFilterIndex].gameObject;
							
							// Skips outline objects from earlier passes, which Destroy removes
							// only at the end of the frame, and objects whose name contains
							// _plant.
							if(!previousGameObject.CompareTag("SelectionObject") && !previousGameObject.name.Contains("_plant"))
							{
								// Container for the outline and stencil, later parented under the
								// original object so both follow its transform.
								UnityEngine.GameObject selectionElement = new UnityEngine.GameObject();
								selectionElement.name = "SelectionElement";
								UnityEngine.GameObject outlineGameObject = shallowClone(previousGameObject);
								outlineGameObject.name = "Selection Outline - " + outlineGameObject.name;
								
								UnityEngine.Material outlineMaterial = null;
								outlineMaterial =
									UnityEngine.Object.Instantiate(resourceList.Materials.SelectionExtruded);
								mMaterials.add(outlineMaterial);
								outlineMaterial.color = GuiStyles.UiColorSelection;
								
								outlineMaterial.SetFloat(UnityEngine.ShaderProperty.OutlineWidth, selectable.getOutlineWidth());
								
								// Particle systems are stripped so the copy shows mesh only; the
								// outline mesh is smoothed, the stencil mesh below is not.
								outlineGameObject.destroyChildrenWithComponent<UnityEngine.ParticleSystem>();
								outlineGameObject.smoothRecursive(mMeshes);
								outlineGameObject.setMaterialRecursive(outlineMaterial, false);
								outlineGameObject.transform.SetParent(selectionElement.transform, false);
								outlineGameObject.tag = "SelectionObject";
								// An identity local transform makes the clone sit exactly on the
								// original once the container is parented under it.
								outlineGameObject.transform.localPosition = UnityEngine.Vector3.zero;
								outlineGameObject.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, 0);
								outlineGameObject.transform.localScale = UnityEngine.Vector3.one;
								
								UnityEngine.GameObject stencilGameObject = shallowClone(previousGameObject);
								stencilGameObject.name = "Selection Stencil - " + stencilGameObject.name;
								
								UnityEngine.Material stencilMaterial =
									UnityEngine.Object.Instantiate(ResourceList.getInstance().Materials.SelectionStencil);
								mMaterials.add(stencilMaterial);
								
								stencilGameObject.destroyChildrenWithComponent<UnityEngine.ParticleSystem>();
								stencilGameObject.setMaterialRecursive(stencilMaterial, false);
								stencilGameObject.transform.SetParent(selectionElement.transform, false);
								stencilGameObject.tag = "SelectionObject";
								stencilGameObject.transform.localPosition = UnityEngine.Vector3.zero;
								stencilGameObject.transform.rotation = previousGameObject.transform.rotation;
								stencilGameObject.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, 0);
								stencilGameObject.transform.localScale = UnityEngine.Vector3.one;
								
								// worldPositionStays false keeps the container's identity local
								// transform relative to the original object.
								selectionElement.transform.SetParent(previousGameObject.transform, false);
								selectionElement.tag = "SelectionObject";
								
								mSelectionObjects.Add(selectionElement);
							}
						}
					}
				}
			}
			
			// Link line: the direction is flattened to the ground plane and each end is pulled in
			// by that object's radius plus 0.35. For example, floor positions (0,0,0) and (10,0,0)
			// with radii 2 and 3 give a line from (2.35,0,0) to (6.65,0,0). Both objects must be
			// Constructions for the casts.
			if(linkTarget != null)
			{
				UnityEngine.Vector3 position = ((Construction)selectable).getFloorPosition();
				UnityEngine.Vector3 targetPosition = ((Construction)linkTarget).getFloorPosition();
				
				UnityEngine.Vector3 direction = targetPosition - position;
				direction.y = 0f;
				direction.Normalize();
				
				position += direction * (selectable.getRadius() + 0.35f);
				targetPosition -= direction * (linkTarget.getRadius() + 0.35f);
				
				mSelectionObjects.Add(Util.createLine(position, targetPosition, null, 0.5f, null));
			}
		}
		
		/// <summary>
		/// Copies a single object without its children or collider and moves it to layer 0;
		/// children are dropped because each nested mesh gets its own clone. Destroy is deferred,
		/// so childCount stays fixed during the loop.
		/// </summary>
		static UnityEngine.GameObject shallowClone(UnityEngine.GameObject gameObject)
		{
			UnityEngine.GameObject outlineGameObject = UnityEngine.Object.Instantiate(gameObject);
			outlineGameObject.layer = 0;
			for(int childIndex = 0; childIndex < outlineGameObject.transform.childCount; ++childIndex)
			{
				UnityEngine.Object.Destroy(outlineGameObject.transform.GetChild(childIndex).gameObject);
			}
			
			UnityEngine.Collider collider = outlineGameObject.GetComponent<UnityEngine.Collider>();
			if(collider != null)
			{
				UnityEngine.Object.Destroy(collider);
			}
			
			return(outlineGameObject);
		}

		/// <summary>
		/// Destroys every registered helper object, material and mesh and empties the lists; runs
		/// before each new set of outlines is built.
		/// </summary>
		static void clearSelectionOutlines()
		{
			foreach(UnityEngine.GameObject selectionObject in mSelectionObjects)
			{
				UnityEngine.Object.Destroy(selectionObject);
			}
			
			mSelectionObjects.Clear();
			mMaterials.destroyAll();
			mMeshes.destroyAll();
		}
		
		/// <summary>
		/// Scales the action-radius prefab to the radius horizontally and 10 vertically, so radius
		/// 15 gives (15, 10, 15), and parents it to the selectable so it moves with it until the
		/// next clear removes it.
		/// </summary>
		public static UnityEngine.GameObject addActionRadius(Selectable selectable, float actionRadius)
		{
			UnityEngine.GameObject actionRadiusObject =
				UnityEngine.Object.Instantiate(ResourceList.getInstance().PrefabActionRadius);
			actionRadiusObject.transform.localScale = new UnityEngine.Vector3(actionRadius, 10f, actionRadius);
			actionRadiusObject.transform.SetParent(selectable.getGameObject().transform, false);
			
			mSelectionObjects.Add(actionRadiusObject);
			
			return actionRadiusObject;
		}
	}
}
