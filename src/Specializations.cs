/*
 * Defines bot specializations. Each sets a name prefix, a bot AI, a bot icon and prefab, the Bot
 * character type, a value, and a color borrowed from a human definition. They set no heads or
 * female model, so head swaps and female variants are skipped for them.
 */
using UnityEngine;

namespace Planetbase
{
	// Carrier specialization.
	public class Carrier : Specialization
	{
		public Carrier()
		{
			mNamePrefix = "CR";
			mAi = BotAi.getInstance();
			mIcon = loadIconBot();
			mModel = loadModelBot();
			mFlags = Specialization.FlagCarrier;
			mCharacterType = typeof(Bot);
			mValue = 80;
			mColor = CharacterDefinitions.getInstance().Worker.MainColor;
		}
	}

	// Constructor specialization.
	public class Constructor : Specialization
	{
		public Constructor()
		{
			mNamePrefix = "CNT";
			mAi = ConstructorAi.getInstance();
			mIcon = loadIconBot();
			mModel = loadModelBot();
			mFlags = Specialization.FlagBuilder | Specialization.FlagRestorer;
			mCharacterType = typeof(Bot);
			mValue = 160;
            // Looked up in the TechList catalog.
            mRequiredTech = TypeList<Tech, TechList>.find<TechConstructorBot>();
			mColor = CharacterDefinitions.getInstance().Engineer.MainColor;

			// These factors are below the default 1, and the Driller's are lower still.
			mSpeedFactor = 0.8f;
            mIntegrityFactor = 0.85f;
        }
	}

	// Driller specialization.
	public class Driller : Specialization
	{
		public Driller()
		{
			mNamePrefix = "DR";
			mAi = DrillerAi.getInstance();
			mIcon = loadIconBot();
			mModel = loadModelBot();
			mFlags = Specialization.FlagMiner;
			mCharacterType = typeof(Bot);
			mValue = 160;
            mRequiredTech = TypeList<Tech, TechList>.find<TechDrillerBot>();
			mColor = CharacterDefinitions.getInstance().Guest.MainColor;

			mSpeedFactor = 0.6f;
            mIntegrityFactor = 0.7f;
        }
	}
}
