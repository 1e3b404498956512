using System.Xml;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Brings visitors, either tourists or the people of a visitor event, and leaves once every
	/// one of them is back on board. A ship flagged with intruders brings intruders instead.
	/// </summary>
	public class VisitorShip : LandingShip
	{
		private VisitorShipType mVisitorShipType;
		private VisitorEvent mVisitorEvent;

		/// <summary>
		/// Visitors out in the colony that the ship is waiting for.
		/// </summary>
		private int mPendingVisitorCount;

		/// <summary>
		/// Ships of no particular type are civilian.
		/// </summary>
		protected override void init(Module targetModule, LandingShip.Size size, VisitorShipType visitorShipType)
		{
			base.init(targetModule, size, visitorShipType);
			mVisitorShipType = (visitorShipType == VisitorShipType.Military) ? VisitorShipType.Military : VisitorShipType.Civillian;
		}

		/// <summary>
		/// The id picks the model, so a loaded ship keeps it.
		/// </summary>
		protected override GameObject getPrefab()
		{
			ShipPrefabs ships = ResourceList.getInstance().Ships;
			bool military = mVisitorShipType == VisitorShipType.Military;
			GameObject[] prefabs;
			if (mSize == Size.Regular)
			{
				prefabs = military ? ships.VisitorSmallMilitary : ships.VisitorSmallCivillian;
			}
			else
			{
				prefabs = military ? ships.VisitorLargeMilitary : ships.VisitorLargeCivillian;
			}
			return prefabs[mId % prefabs.Length];
		}

		public void setVisitorEvent(VisitorEvent visitorEvent)
		{
			mVisitorEvent = visitorEvent;
		}

		/// <summary>
		/// An event brings its own number of visitors, each given the event's status; tourists
		/// come 3 to 8 on a regular ship and 9 to 15 on a large one.
		/// </summary>
		public override void onLanded()
		{
			base.onLanded();
			if (mIntruders)
			{
				spawnIntruders();
				return;
			}

			int count = (mVisitorEvent != null) ? mVisitorEvent.getVisitorCount() : ((mSize == Size.Regular) ? Random.Range(3, 9) : Random.Range(9, 16));
			for (int i = 0; i < count; ++i)
			{
				Guest visitor = (Guest)Character.create(SpecializationList.VisitorInstance, getSpawnPosition(i), Location.Exterior);
				visitor.setOwnedShip(this);
				if (mVisitorEvent != null)
				{
					mVisitorEvent.getVisitorEventType().setStatus(visitor);
				}
				++mPendingVisitorCount;
			}
		}

		/// <summary>
		/// 2 intruders on a regular ship, 4 on a large one, plus the planet's and the prestige's
		/// extra intruders.
		/// </summary>
		private void spawnIntruders()
		{
			int count = ((mSize == Size.Regular) ? 2 : 4) + LandingShipManager.getExtraIntruders();
			for (int i = 0; i < count; ++i)
			{
				Character.create(SpecializationList.IntruderInstance, getSpawnPosition(i), Location.Exterior);
			}
			Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_intruders"), ResourceList.StaticIcons.Intruder, this, Message.FlagWarning));
		}

		protected override bool canTakeOff()
		{
			return mPendingVisitorCount <= 0 && base.canTakeOff();
		}

		public int getPendingVisitorCount()
		{
			return mPendingVisitorCount;
		}

		/// <summary>
		/// For a visitor whose own ship is gone and who is adopted by this one.
		/// </summary>
		public void addPendingVisitor()
		{
			++mPendingVisitorCount;
		}

		/// <summary>
		/// Called when a visitor of this ship is removed, by boarding or by dying. A visitor who
		/// comes back alive and free of any condition pays its own fee to the colony's stock and
		/// its prestige to the colony, as its event type set them (a tourist's are 0).
		/// </summary>
		public void onVisitorReturned(Human visitor)
		{
			--mPendingVisitorCount;
			Guest guest = (Guest)visitor;
			if (!visitor.isDead() && visitor.getCondition() == null)
			{
				if (guest.getFee() > 0)
				{
					Resource.addInmaterialResource(new ResourceAmount(ResourceTypeList.CoinsInstance, guest.getFee()));
				}
				Singleton<Colony>.getInstance().addPrestige(guest.getPrestige());
			}
		}

		protected override void serialize(XmlNode parent, string name)
		{
			base.serialize(parent, name);
			XmlNode node = parent.LastChild;
			Serialization.serializeInt(node, "visitor-ship-type", (int)mVisitorShipType);
			Serialization.serializeInt(node, "pending-visitor-count", mPendingVisitorCount);
			if (mVisitorEvent != null)
			{
				mVisitorEvent.serialize(node, "visitor-event");
			}
		}

		protected override void deserialize(XmlNode node)
		{
			base.deserialize(node);
			mVisitorShipType = (VisitorShipType)Serialization.deserializeInt(node["visitor-ship-type"]);
			mPendingVisitorCount = Serialization.deserializeInt(node["pending-visitor-count"]);
			XmlNode eventNode = node["visitor-event"];
			if (eventNode != null)
			{
				mVisitorEvent = new VisitorEvent();
				mVisitorEvent.deserialize(eventNode);
			}
		}
	}
}
