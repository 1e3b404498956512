namespace Planetbase
{
	// Guard specialization.
	public class Guard : Specialization
	{
		/// <summary>
		/// FlagSecurity makes guards fearless and combatants: they fight intruders instead of
		/// fleeing, and operate the security consoles. No default ratio, so new colonies start
		/// without them.
		/// </summary>
		public Guard()
		{
			mAi = HumanAi.getInstance();
			mIcon = loadIcon();
			mIconFemale = loadIconFemale();
			mModel = loadMaleModel();
			mModelFemale = loadFemaleModel();
			mModelExterior = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabAstronaut");
			mModelTracksuit = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabMaleTracksuit");
			mModelTracksuitFemale = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabFemaleTracksuit");
			mFlags = Specialization.FlagSecurity | Specialization.FlagHuman;
			mCharacterType = typeof(Colonist);
			mColor = CharacterDefinitions.getInstance().Guard.MainColor;
			addHeads(CharacterDefinitions.getInstance().Guard);
		}
	}
}
