/*
 * Holds a list of Mission objects, created empty; AllMissionsList returns that same list, so
 * callers change it directly.
 */
using System.Collections.Generic;

namespace ClashOfLights
{
    public class MapMissions
    {
        #region Members & Properties
        protected List<Mission> m_allMissionsList = new List<Mission>();

        public MapMissions()
        {
        }
        public List<Mission> AllMissionsList
        {
            get { return m_allMissionsList; }
        }
        #endregion
    }
}
