namespace Planetbase
{
    /// <summary>
    /// Registry of every visitor event type; a transmission offers one of them at random, and a
    /// saved event finds its type here by class name.
    /// </summary>
    public class VisitorEventTypeList : TypeList<VisitorEventType, VisitorEventTypeList>
    {
        public VisitorEventTypeList()
        {
            add(new VisitorEventSpatialAccidentVictims());
            add(new VisitorEventInjuredMiners());
            add(new VisitorEventWoundedSoldiers());
            add(new VisitorEventFugitives());
            add(new VisitorEventStrandedTravellers());
            add(new VisitorEventIrradiatedWorkers());
        }
    }
}
