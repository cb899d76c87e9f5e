/*
 * Shared base for the server clients. Each instance owns one Host, keeps its address and port for
 * reconnects, and routes socket closes and server error numbers to MainController through that
 * controller's Commands. Subclasses set serverName and command in their own constructors, after
 * this constructor has already registered the close and application-quit handlers.
 */
using UnityEngine;

using TextColor;
using Unlight;
using Unlight.Network;         // Command,Host

public class Server
{
    private static Server mInstance;
    protected Host host;
    protected Command command;

    public string serverName = "Server";

    /// <summary>
    /// Each instance registers its own quit callback, so every server singleton that has been
    /// created closes its host when the application quits.
    /// </summary>
    protected Server()
    {
        this.host = new Host();
        this.host.SetCloseHandler(this.CloseHandler);

        Debug.Log("Create Server GameObject instance.");
        SteadMonoBehaviour.Instance.OnApplicationQuitFuncs += this.OnApplicationQuit;


    }
    #region property
    protected string _address;

    public string Address
    {
        get { return _address; }
        set { _address = value; }
    }

    protected int _port = 0;

    public int Port
    {
        get { return _port; }
        set { _port = value; }
    }

    #endregion

    /// <summary>
    /// serverName is passed so the controller can tell which connection closed. The call is queued
    /// on MainController instead of running inside the host's close callback.
    /// </summary>
    public void CloseHandler()
    {
        MainController.Instance.Commands += () =>
        {
            MainController.Instance.SocketClose(this.serverName);
        };

    }

    /// <summary>
    /// This singleton is separate from the subclass singletons, because each class keeps its own
    /// private mInstance.
    /// </summary>
    public static Server Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new Server();
            }

            return mInstance;
        }
    }

    public void Connect()
    {
        Debugger.LogRed("address", _address, _port);
        this.Connect(_address, _port);
    }

    public void Connect(string address, int port)
    {
        _address = address;
        _port = port;
        this.host.Init(address, port, this.command);
    }

    public bool Connected
    {
        get
        {
            if (this.host != null)
            {
                return this.host.Connected;
            }
            else
            {
                return false;
            }

        }
    }

    public void EnableCloseAction()
    {
        this.host.EnableCloseAction();
    }


    public void Close()
    {
        this.host.Close();
    }

    /// <summary>
    /// For example, error 1 on the lobby connection logs "LobbyServer: Error No.1" followed by the
    /// localized text for entry 1, while 15 adds no text. ErrorMessages.InitializeLocalization must
    /// have run first.
    /// </summary>
    public void ScErrorNo(int errorNo)
    {
        Debug.Log(this.serverName + "Server: Error No." + errorNo.ToString() + ErrorMessages.Get(errorNo));
        MainController.Instance.Commands += () =>
        {
            MainController.Instance.ErrorNo(errorNo);
        };
        
    }

    #region helper
    private void OnApplicationQuit()
    {
        this.host.Close();
    }

    /// <summary>
    /// Joins the arguments with commas after the runtime type name, so Logging(3, "a") on
    /// LobbyServer writes "LobbyServer:3,a". A null argument makes ToString throw.
    /// </summary>
    protected void Logging(params object[] args)
    {
        string[] stringArray = System.Array.ConvertAll<object, string>(args, o => o.ToString());
        var logString = string.Join(",", stringArray);
        Debug.Log(this.GetType().FullName + ":" + logString);
    }

    /// <summary>
    /// int.Parse accepts surrounding spaces, so "3, 7" gives {3,7}. An empty piece, as in "3,,7" or
    /// a trailing comma, throws FormatException.
    /// </summary>
    protected int[] string2intArray(string str)
    {
        if (str != string.Empty && str != null)
        {
            return System.Array.ConvertAll<string, int>(str.Split(','), s => int.Parse(s));
        }
        else
        {
            // Empty or null input yields an empty array: Enumerable.Empty<int> is an empty int[].
            return System.Linq.Enumerable.Empty<int>() as int[];
        }
    }
    #endregion
}
