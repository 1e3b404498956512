using System.Xml;

namespace Planetbase
{
	/// <summary>
	/// A human who does not belong to the colony: a visitor brought by a visitor ship, or an
	/// intruder. A visitor of a visitor event carries the fee and prestige the event is worth.
	/// Intruders are detected once inside the base where a security console watches, or once
	/// they fight; only detected intruders are hunted by guards.
	/// </summary>
	public class Guest : Human
	{
		int mFee;
		int mPrestige;
		float mVisitTime;  // Seconds since arriving in the colony

		public Guest()
		{
		}

		public void setFee( int fee )
		{
			mFee = fee;
		}

		public void setPrestige( int prestige )
		{
			mPrestige = prestige;
		}

		public int getFee()
		{
			return mFee;
		}

		public int getPrestige()
		{
			return mPrestige;
		}

		public float getVisitTime()
		{
			return mVisitTime;
		}

		public override void tick( float timeStep )
		{
			base.tick( timeStep );

			mVisitTime += timeStep;

			if( mSpecialization == SpecializationList.IntruderInstance && !hasStatusFlag( StatusFlagDetected ) && mLocation == Location.Interior )
			{
				if( isFighting() || ( mCurrentConstruction != null && mCurrentConstruction.isSurveyed() ) )
				{
					mStatusFlags |= StatusFlagDetected;
				}
			}
		}

		protected override void serialize( XmlNode parent, string name )
		{
			base.serialize( parent, name );

			XmlNode node = parent.LastChild;
			Serialization.serializeInt( node, "fee", mFee );
			Serialization.serializeInt( node, "prestige", mPrestige );
			Serialization.serializeFloat( node, "visit-time", mVisitTime );
		}

		protected override void deserialize( XmlNode node )
		{
			base.deserialize( node );

			mFee = Serialization.deserializeInt( node["fee"] );
			mPrestige = Serialization.deserializeInt( node["prestige"] );
			mVisitTime = Serialization.deserializeFloat( node["visit-time"] );
		}
	}
}
