/*
 * Stores landing rules: whether colonists, visitors and merchants are allowed, plus an integer
 * percentage for each colonist specialization. Each setting lives in a RefBool or RefInt, and the
 * getters hand out that same object, so code that calls set on it changes what the are...Allowed
 * methods and serialize read. The settings round-trip through an XML node keyed by fixed names and
 * by each specialization's class name.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	public class LandingPermissions
	{
		private RefBool mColonistsAllowed = new RefBool(true);
		private RefBool mVisitorsAllowed = new RefBool(true);
		private RefBool mMerchantsAllowed = new RefBool(true);
		private Dictionary<Specialization, RefInt> mSpecializationPercentages = new Dictionary<Specialization, RefInt>();

		public LandingPermissions()
		{
			foreach (Specialization specialization in SpecializationList.getColonistSpecializations())
			{
				// Percentages come from the default ratio: 0.35 becomes 35.
				mSpecializationPercentages.Add(specialization, new RefInt(Mathf.RoundToInt(specialization.getDefaultRatio() * 100.0f)));
			}
		}

		public void reset()
		{
			// Only the percentages return to their defaults; the three allow flags keep their
			// values.
			foreach (Specialization specialization in SpecializationList.getColonistSpecializations())
			{
				mSpecializationPercentages[specialization].set(Mathf.RoundToInt(specialization.getDefaultRatio() * 100.0f));
			}
		}

		public RefInt getSpecializationPercentage(Specialization specialization)
		{
			return mSpecializationPercentages[specialization];
		}

		public RefBool getMerchantRefBool()
		{
			return mMerchantsAllowed;
		}

		public RefBool getVisitorRefBool()
		{
			return mVisitorsAllowed;
		}

		public RefBool getColonistRefBool()
		{
			return mColonistsAllowed;
		}

		public bool areMerchantsAllowed()
		{
			return mMerchantsAllowed.get();
		}

		public bool areVisitorsAllowed()
		{
			return mVisitorsAllowed.get();
		}

		public bool areColonistsAllowed()
		{
			return mColonistsAllowed.get();
		}
		
		public void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name, null);
			Serialization.serializeBool(node, "colonists-allowed", mColonistsAllowed.get());
			Serialization.serializeBool(node, "merchants-allowed", mMerchantsAllowed.get());
			Serialization.serializeBool(node, "visitors-allowed", mVisitorsAllowed.get());
			foreach(Specialization specialization in mSpecializationPercentages.Keys)
			{
				// The runtime class name forms the element name, so a class named X writes
				// X-percentage, and renaming a class stops it matching saved elements.
				string specializationName = specialization.GetType().Name;
				Serialization.serializeInt(node, specializationName + "-percentage", mSpecializationPercentages[specialization].get());
			}
		}

		public void deserialize(XmlNode node)
		{
			// A null node leaves all current settings as they are.
			if (node != null)
			{
				mColonistsAllowed.set(Serialization.deserializeBool(node["colonists-allowed"]));
				mMerchantsAllowed.set(Serialization.deserializeBool(node["merchants-allowed"]));
				mVisitorsAllowed.set(Serialization.deserializeBool(node["visitors-allowed"]));
				// Reads the current specialization list rather than the dictionary keys, using the
				// same name-based element names that serialize writes.
				foreach(Specialization specialization in SpecializationList.getColonistSpecializations())
				{
					string specializationName = specialization.GetType().Name;
					mSpecializationPercentages[specialization].set(Serialization.deserializeInt(node[specializationName + "-percentage"]));
				}
			}
		}
	}
}
