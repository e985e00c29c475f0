// Standing orders a captain gives the AI crew of a ship; none means no order is set.
public enum AICrewOrderType
{
    none
}
