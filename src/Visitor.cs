namespace Planetbase
{
	// Visitor specialization.
	public class Visitor : Specialization
	{
		/// <summary>
		/// Visitors are guests brought by visitor ships: FlagGuest makes createModel tint them
		/// with guest colours, and VisitorAi takes them around the colony and back to their ship.
		/// </summary>
		public Visitor()
		{
			mAi = VisitorAi.getInstance();
			mIcon = loadIcon();
			mIconFemale = loadIconFemale();
			mModel = loadMaleModel();
			mModelFemale = loadFemaleModel();
			mModelExterior = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabAstronaut");
			mModelTracksuit = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabMaleTracksuit");
			mModelTracksuitFemale = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabFemaleTracksuit");
			mFlags = Specialization.FlagHuman | Specialization.FlagGuest;
			mCharacterType = typeof(Guest);
			mColor = CharacterDefinitions.getInstance().Guest.MainColor;
			addHeads(CharacterDefinitions.getInstance().Guest);
		}
	}
}
