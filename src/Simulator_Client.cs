/*
 * Links the simulation to a server over TCP. Each non-empty comma-separated message fills ini_Data
 * with a trial's start positions and model gains, then the game manager resets. OnEnable adds the
 * TCPConnection component, and Unity runs it before Start connects, so myTCP exists before it is
 * used. While the socket is ready, Update polls for messages. SendSimulationDone reports the end
 * of a trial by sending the text done.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Text;

public class Simulator_Client : MonoBehaviour
{
    public iniData ini_Data = new iniData();
    private TCPConnection myTCP;
    
    public GameManager_Simulation gameManager;


    void OnEnable()
    {
        // Each enable adds another TCPConnection component to this object.
        myTCP = gameObject.AddComponent<TCPConnection>();
    }

    // Start is called before the first frame update
    void Start()
    {
        ServerConnection();
    }

    // Update is called once per frame
    void Update()
    {
        if (myTCP.socketReady)
        {
            string receivedMessage = ServerInMessage();

            // Empty reads are skipped, so frames without data do nothing.
            if (receivedMessage != "")
            {                               
                Debug.Log("Rec data: " + receivedMessage);
                string[] strValues = receivedMessage.Split(',');

                // The trial ID is parsed with the current culture, unlike the float fields below.
                Debug.Log(Int32.Parse(strValues[0]));


                // The field order is fixed: 0 trial ID; 1–2 herder x, z; 3–4 target x, z; 5 herder
                // angle; 6 offSet; 7–14 b, kg, c1, c2, ko, c3, c4, c5; 15–16 c3_obs_G, c4_obs_G.
                // Fewer than 17 fields throws IndexOutOfRangeException. The decimal point is a dot
                // whatever the machine's culture.
                ini_Data.trialID = Int32.Parse(strValues[0]);
                ini_Data.herder_InitialXPos = float.Parse(strValues[1], CultureInfo.InvariantCulture);
                ini_Data.herder_InitialZPos = float.Parse(strValues[2], CultureInfo.InvariantCulture);
                ini_Data.target_InitialXPos = float.Parse(strValues[3], CultureInfo.InvariantCulture);
                ini_Data.target_InitialZPos = float.Parse(strValues[4], CultureInfo.InvariantCulture);
                ini_Data.herder_InitialOriAngle = float.Parse(strValues[5], CultureInfo.InvariantCulture);
                ini_Data.offSet = float.Parse(strValues[6], CultureInfo.InvariantCulture);
                ini_Data.b = float.Parse(strValues[7], CultureInfo.InvariantCulture);
                ini_Data.kg = float.Parse(strValues[8], CultureInfo.InvariantCulture);
                ini_Data.c1 = float.Parse(strValues[9], CultureInfo.InvariantCulture);
                ini_Data.c2 = float.Parse(strValues[10], CultureInfo.InvariantCulture);
                ini_Data.ko = float.Parse(strValues[11], CultureInfo.InvariantCulture);
                ini_Data.c3 = float.Parse(strValues[12], CultureInfo.InvariantCulture);
                ini_Data.c4 = float.Parse(strValues[13], CultureInfo.InvariantCulture);
                ini_Data.c5 = float.Parse(strValues[14], CultureInfo.InvariantCulture);
                ini_Data.c3_obs_G = float.Parse(strValues[15], CultureInfo.InvariantCulture);
                ini_Data.c4_obs_G = float.Parse(strValues[16], CultureInfo.InvariantCulture);

                // Resets the game only after every field has parsed; a parse failure throws before
                // the reset.
                gameManager.ResetGame();
                
            }
            
        }
    }

    public void SendSimulationDone()
    {
        if (myTCP.socketReady)
        {
            // "done" is 4 bytes in UTF-8.
            Debug.Log("str bytes: " + Encoding.UTF8.GetByteCount("done").ToString());
            ServerOutMessage("done");
        }
    }

    public void ServerConnection()
    {
        // Toggles the connection: it connects when not ready and closes the socket when ready.
        if (!myTCP.socketReady)
        {
            myTCP.setupSocket();
            if (myTCP.socketReady)
            {
                Debug.Log("Connection successful...");
            }
            else
            {
                Debug.Log("Could not connect!!!");
            }
        }
        else
        {
            myTCP.closeSocket();
            Debug.Log("Disconnect");
        }
    }

    public void CloseSeverConnection()
    {
        myTCP.closeSocket();
        Debug.Log("Disconnect");
        
    }

    private string ServerInMessage()
    {
        return myTCP.readSocket();
       
    }

    private void ServerOutMessage(string str)
    {
        myTCP.writeSocket(str);
    }

}
