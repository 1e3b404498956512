/*
 * Builds the specialization catalog once. Colonist and bot types go into both a category list and
 * the shared TypeList, while the visitor and intruder go only into the TypeList and are also kept
 * in static fields. The static getters read through getInstance.
 */
using System.Collections.Generic;

namespace Planetbase
{
	// Catalog of specializations.
	public class SpecializationList : TypeList< Specialization, SpecializationList >
	{
		public SpecializationList()
		{
			// These static fields stay null until a list instance is constructed.
			VisitorInstance = new Visitor();
			IntruderInstance = new Intruder();

			addColonistSpecialization(new Worker());
			addColonistSpecialization(new Biologist());
			addColonistSpecialization(new Engineer());
			addColonistSpecialization(new Medic());
			addColonistSpecialization(new Guard());

			addSpecialization(VisitorInstance);
			addSpecialization(IntruderInstance);

			addBotSpecialization(new Carrier());
			addBotSpecialization(new Constructor());
			addBotSpecialization(new Driller());
		}

		private void addColonistSpecialization(Specialization specialization)
		{
			mColonistSpecializations.Add(specialization);
			add(specialization);
		}

		private void addBotSpecialization(Specialization specialization)
		{
			mBotSpecializations.Add(specialization);
			add(specialization);
		}

		private void addSpecialization(Specialization specialization)
		{
			add(specialization);
		}
		
		public static List<Specialization> getColonistSpecializations()
		{
			return getInstance().mColonistSpecializations;
		}

		public static List<Specialization> getBotSpecializations()
		{
			return getInstance().mBotSpecializations;
		}
		
		/// <summary>
		/// Lists keep insertion order, so colonist and bot listings follow the constructor's order.
		/// </summary>
		private List<Specialization> mColonistSpecializations = new List<Specialization>();
		private List<Specialization> mBotSpecializations = new List<Specialization>();

		public static Specialization VisitorInstance;
		public static Specialization IntruderInstance;
	}
}
