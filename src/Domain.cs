/*
 * Plain data holders: a domain with a battle limit, zones carrying level, money and neighbour zone
 * IDs, and a day, hour and minute schedule.
 */
using System.Collections.Generic;

namespace DomainDataEditor
{
    public class Domain
    {
        public int battles_max;
        public List<Zone> zones = new List<Zone>();
        public List<TW> tw_shedule = new List<TW>();
    }

    public class TW
    {
        public int Day;
        public int Hour;
        public int Minute;
    }

    public class Zone
    {
        public int ID;
        public int Level;
        public int Money;
        public int[] Neighbours;
    }
}
