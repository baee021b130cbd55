/*
 * Reads a comma-separated file of per-trial starting settings in Awake and turns each data row
 * into an iniData object in ini_Data. The file sits under Application.dataPath in an iniData
 * folder. A missing file or a bad row is logged and leaves ini_Data as it was. iniData is a plain
 * holder whose field defaults apply only to instances not filled from the file.
 */
using System.Collections.Generic;
using System.Globalization;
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
        // The full path is Application.dataPath, then iniData, then iniFileName, joined with
        // forward slashes.
        filePath = "iniData" + "/"+iniFileName;
        try {

            using (StreamReader stream = new StreamReader(Application.dataPath + "/" + filePath))
            {
                inifileContents = stream.ReadToEnd();
            }

            print(inifileContents);
            // Splitting on '\n' alone leaves a '\r' at the end of lines from Windows-style files;
            // float parsing of the last field accepts it as trailing white space, and the
            // blank-line check trims it away.
            string[] stringlines = inifileContents.Split('\n');
            // Line 0 is a header and is skipped, and so are empty lines such as a trailing one.
            // A bad row aborts the whole read, so ini_Data is set only once every row is parsed.
            List<iniData> rows = new List<iniData>(stringlines.Length - 1);
            for (int i = 1; i < stringlines.Length; i++)
            {
                if (stringlines[i].Trim() == "") continue;
                iniData iniInfo = new iniData();
                string[] dataline = stringlines[i].Split(new char[] { ',' });
                // Each row needs at least 18 comma fields in this order, with a dot as the decimal
                // point whatever the machine's culture.
                iniInfo.trialID = int.Parse(dataline[0]);
                iniInfo.playerID = int.Parse(dataline[1]);

                iniInfo.herder_InitialXPos = float.Parse(dataline[2], CultureInfo.InvariantCulture);
                iniInfo.herder_InitialZPos = float.Parse(dataline[3], CultureInfo.InvariantCulture);


                iniInfo.target_InitialXPos = float.Parse(dataline[4], CultureInfo.InvariantCulture);
                iniInfo.target_InitialZPos = float.Parse(dataline[5], CultureInfo.InvariantCulture);


                iniInfo.herder_InitialOriAngle = float.Parse(dataline[6], CultureInfo.InvariantCulture);

                iniInfo.offSet = float.Parse(dataline[7], CultureInfo.InvariantCulture);

                iniInfo.b = float.Parse(dataline[8], CultureInfo.InvariantCulture);
                iniInfo.kg = float.Parse(dataline[9], CultureInfo.InvariantCulture);
                iniInfo.c1 = float.Parse(dataline[10], CultureInfo.InvariantCulture);
                iniInfo.c2 = float.Parse(dataline[11], CultureInfo.InvariantCulture);
                iniInfo.ko = float.Parse(dataline[12], CultureInfo.InvariantCulture);
                iniInfo.c3 = float.Parse(dataline[13], CultureInfo.InvariantCulture);
                iniInfo.c4 = float.Parse(dataline[14], CultureInfo.InvariantCulture);
                iniInfo.c5 = float.Parse(dataline[15], CultureInfo.InvariantCulture);
                iniInfo.c3_obs_G = float.Parse(dataline[16], CultureInfo.InvariantCulture);
                iniInfo.c4_obs_G = float.Parse(dataline[17], CultureInfo.InvariantCulture);




                rows.Add(iniInfo);
            }
            ini_Data = rows;

            Debug.Log("ini data Read - num lines read: " + ini_Data.Count);

        }
        catch (IOException)
        {
            // Missing files or folders throw IOException subtypes and end up here, so this catch
            // must stay before the general one.
            Debug.Log("!! ini file could not be read/found !!");
        }
        catch (System.Exception e)
        {
            // Format errors and rows with fewer than 18 fields land here, and the parser's message
            // is logged.
            Debug.Log("!! ini file has a row that could not be parsed: " + e.Message + " !!");
        }
    }

}

/// <summary>
/// Plain holder for one row; the parser overwrites every field, so these defaults matter only for
/// instances built in code.
/// </summary>
public class iniData
{
    /// <summary>
    /// These hold the x and z coordinates of the herder's and the target's starting positions, plus
    /// the herder's initial orientation angle, read from columns 2 to 6.
    /// </summary>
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
