/*
 * Records battle statistics as rows in a CSV file whose name is made unique with a numeric suffix.
 * The getter methods total warrior health, living warrior counts, building health and building
 * counts for a side, taken from the world. WriteHeader creates or overwrites the file, and each
 * WriteStats call rereads the whole file and rewrites it with one more row, so WriteHeader must
 * run first for its header to be kept.
 */
using System.IO;

public class Statistics
{
    protected string m_strFilePath;
    protected Battle m_battle;
    
    public Statistics(Battle battle, string strFileName)
    {
        m_battle = battle;
        m_strFilePath = "/mnt/sdcard/Stats/";
        Directory.CreateDirectory(m_strFilePath);
        m_strFilePath += strFileName;
        
        // Check if file already exists. If yes, append a number x (where x = 0, 1, 2, ...)
        string strBasePath = m_strFilePath;
        // Tries suffixes 0, 1, 2 and so on: with strFileName "run", if run0.csv and run1.csv
        // exist, the path becomes run2.csv.
        int i = 0;
        m_strFilePath += i;
        while (System.IO.File.Exists(m_strFilePath + ".csv"))
        {
            i++;
            m_strFilePath = strBasePath + i;
        } 

        m_strFilePath += ".csv";
    }

    public FixedPoint GetWarriorHPSum(ESide side)
    {
        int sum = 0;
        
        foreach (WarriorModel warrior in m_battle.Game.World.Warriors.List(side))
            sum += (int)warrior.HealthNow;
    
        // Warriors waiting in the side's home building, the Fortress for Order and the DarkTemple
        // otherwise, are added by their HealthMax; each value is truncated to an int before it is
        // summed.
        LevelObjModel level = m_battle.Game.World.LevelObjs.FindFirstLevelObj(side == ESide.Order ? ELevelObj.Fortress : ELevelObj.DarkTemple);
        
        if (level != null)
        {
            foreach (WarriorInBuilding warrior in level.Soul.AllWarriorsWaiting.List)
                sum += (int)warrior.HealthMax;
        }
        
        return (FixedPoint)sum;
    }
    
    public int GetWarriorCount(ESide side)
    {
        int sum = 0;
        
        foreach (WarriorModel warrior in m_battle.Game.World.Warriors.List(side))
            if (warrior.HealthNow > (FixedPoint)0)
                sum++;
        
        LevelObjModel level = m_battle.Game.World.LevelObjs.FindFirstLevelObj(side == ESide.Order ? ELevelObj.Fortress : ELevelObj.DarkTemple);
        
        if (level != null)
        {
            foreach (WarriorInBuilding warrior in level.Soul.AllWarriorsWaiting.List)
                if (warrior.HealthNow > (FixedPoint)0)
                    sum++;
        }
        
        return sum;
    }
    
    public FixedPoint GetBuildingHPSum(ESide side)
    {
        int sum = 0;
        
        foreach (LevelObjModel levelObj in m_battle.Game.World.LevelObjs.List(side))
            if (levelObj.LevelObj != ELevelObj.BuildingPlace)
                sum += (int)levelObj.HealthNow;
            
        return (FixedPoint)sum;
    }
    
    public int GetBuildingCount(ESide side)
    {
        int sum = 0;
        
        foreach (LevelObjModel levelObj in m_battle.Game.World.LevelObjs.List(ELevelObj.BuildingPlace))
            if (levelObj.Side == side)
                sum++;
        
        // Every level object of the side minus the side's empty building places.
        return m_battle.Game.World.LevelObjs.List(side).Count - sum;
    }

    public void WriteHeader()
    {
        StreamWriter writer = File.CreateText(m_strFilePath);
        writer.WriteLine("\"P Warriors hp\",\"P Buildings hp\",\"P Total food produced\",\"P Total faith/rage produced\",\"E Warriors hp\",\"E Buildings hp\",\"E Total food produced\",\"E Total faith/rage produced\"");
        writer.Close();
    }

    public void WriteStats(string[] stats)
    {
        string data = File.Exists(m_strFilePath) ? ReadStats() : string.Empty;
        StreamWriter writer = File.CreateText(m_strFilePath);
        
        // Every value, the last one included, is followed by a comma, and the row is written after
        // the file's earlier contents.
        foreach (string stat in stats)
            data += stat + ",";
            
        writer.WriteLine(data);
        writer.Close();
    }

    protected string ReadStats()
    {
        string data = string.Empty;
        StreamReader reader = File.OpenText(m_strFilePath);
        data += reader.ReadToEnd();
        reader.Close();
        
        return data;
    }
}
