/*
 * Registers one instance of each of the ten technologies with the TypeList base. TechManager
 * passes saved class names to find on this list when loading, so a technology not added here
 * cannot be restored from a save.
 */
using UnityEngine;

namespace Planetbase
{
    public class TechList : TypeList<Tech, TechList>
    {
        public TechList()
        {
            add(new TechGoliathTurbine());
            add(new TechColossalPanel());
            add(new TechMassiveStorage());
            add(new TechFarmDome());
            add(new TechMegaCollector());
            add(new TechSuperExtractor());
            add(new TechConstructorBot());
            add(new TechDrillerBot());
            add(new TechGmTomatoes());
            add(new TechGmOnions());
        }
    }
}
