/*
 * Holds fixed settings for starting princes, server use, guest login version, cardinal count,
 * analytics, the game address and the config version.
 */
using System;

public class Constants
{
    public const int NumStartingPrinces = 2;
    public const bool UseServer = true;
    public const int GuestloginVersion = 8;
    public const int NUM_CARDINALS = 4;
    
    /// <summary>
    /// A new DateTime is built on each read.
    /// </summary>
    public static DateTime BackCompatEnd { get { return new DateTime(2013, 7, 14); } }

    //PlayerIO
    public const string PlayerioGameid = "YOUR_PLAYERIO_GAME_ID";
    
    //Google Analytics
    public const string GoogleAnalyticsID = "YOUR_GOOGLE_ANALYTICS_ID";
    public const bool GoogleAnalyticsDebug = true;
    
    // Game URL
    public const string GameURL = "http://game.example/index.html";

    // Config Version
    public const int ConfigVersion = 30;
}
