using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class iniDataReader : MonoBehaviour
{
    public string iniFileName;
    private string filePath; 
    private string inifileContents;

    public List<iniData> ini_Data;

    private void Awake()
    {
        // Reads from iniData under the project data folder; any read or parse error is caught and
        // only logged, leaving ini_Data unset.
        filePath = "iniData" + "/"+iniFileName;
        try {

            using (StreamReader stream = new StreamReader(Application.dataPath + "/" + filePath))
            {
                inifileContents = stream.ReadToEnd();
            }

            print(inifileContents);
            // Splits on newline only, so Windows line endings leave a trailing carriage return in
            // the last field.
            string[] stringlines = inifileContents.Split(new char[] { '\n' }[0]);
            // Line 0 is a header and is skipped; a trailing empty line makes int.Parse throw,
            // which aborts the whole read.
            ini_Data = new List<iniData>(stringlines.Length - 1);
            for (int i = 1; i < stringlines.Length; i++)
            {
                iniData iniInfo = new iniData();
                string[] dataline = stringlines[i].Split(new char[] { ',' });
                // Each row needs at least 18 comma fields in this order, parsed with the current
                // culture.
                iniInfo.trialID = int.Parse(dataline[0]);
                iniInfo.playerID = int.Parse(dataline[1]);

                iniInfo.herder_InitialXPos = float.Parse(dataline[2]);
                iniInfo.herder_InitialZPos = float.Parse(dataline[3]);


                iniInfo.target_InitialXPos = float.Parse(dataline[4]);
                iniInfo.target_InitialZPos = float.Parse(dataline[5]);


                iniInfo.herder_InitialOriAngle = float.Parse(dataline[6]);

                iniInfo.offSet = float.Parse(dataline[7]);

                iniInfo.b = float.Parse(dataline[8]);
                iniInfo.kg = float.Parse(dataline[9]);
                iniInfo.c1 = float.Parse(dataline[10]);
                iniInfo.c2 = float.Parse(dataline[11]);
                iniInfo.ko = float.Parse(dataline[12]);
                iniInfo.c3 = float.Parse(dataline[13]);
                iniInfo.c4 = float.Parse(dataline[14]);
                iniInfo.c5 = float.Parse(dataline[15]);
                iniInfo.c3_obs_G = float.Parse(dataline[16]);
                iniInfo.c4_obs_G = float.Parse(dataline[17]);




                ini_Data.Add(iniInfo);
            }

            Debug.Log("ini data Read - num lines read: " + ini_Data.Count);

        }
        catch
        {
            Debug.Log("!! ini file could not be read/found !!");
        }
    }

}

/// <summary>
/// Per-trial start settings; field defaults apply only where an object is made without reading a
/// file row.
/// </summary>
public class iniData
{
    public float herder_InitialXPos, herder_InitialZPos,
        herder_InitialOriAngle,

      target_InitialXPos, target_InitialZPos;


    public int trialID = 1,playerID = 1;

    public float offSet = 6.5f;


    public float b=1f;
    public float kg=45f;
    public float c1=1f;
    public float c2=1f;
    public float ko=198f;
    public float c3=1.25f;
    public float c4=0.05f;
    public float c5=0.8f;

    public float  c3_obs_G = 0.3f;
    public float c4_obs_G = 0.2f;
        
}
