using System.IO;
using UnityEngine;

/// <summary>
/// Writes one CSV file per recording session; each InitializeDataRecording opens a file and
/// StopDataRecording or OnDestroy closes it.
/// </summary>
public class DataRecorder : MonoBehaviour 
{
    string filePath;
    StreamWriter fs;

    [System.NonSerialized]
    bool recordData;

    /// <summary>
    /// Initialize the create a new csv file with the desired settings
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="path"></param>
    /// <param name="header"></param>
    public void InitializeDataRecording(string fileName, string path, string header)
    {
        // recordData doubles as the "stream is open" flag, so a second call before
        // StopDataRecording is ignored and the first file stays open.
        if(!recordData)
        {
            fileName = fileName + ".csv";
            filePath = path + fileName;
            // Opens in append mode, so a name that already exists gets a second header and its
            // rows added after the old data.
            fs = new StreamWriter(filePath,true);
            fs.WriteLine(header);
            recordData = true;
        }
    }

    /// <summary>
    /// Stop data recording and close the write stream
    /// </summary>
    public void StopDataRecording()
    {
        if(recordData)
        {
            fs.Close();
            recordData = false;
        }
    }

    /// <summary>
    /// Write out a comma seperated string of data 
    /// </summary>
    /// <param name="dataString"></param>
    public void SaveData(string dataString)
    {
        if(recordData)
        {
            fs.WriteLine(dataString);
            // Flushing every row keeps the file complete if the game stops without OnDestroy, at
            // the cost of one disk write per call.
            fs.Flush();
        }
    }

    /// <summary>
    /// Closes a stream still open when the object is destroyed, so the last file is released.
    /// </summary>
    private void OnDestroy()
    {
        if (recordData)
        {
            fs.Close();
            recordData = false;
        }
    }

    int BoolToInt(bool state)
    {
        if(state)
            return 1;
        else
            return 0;
    }
}
