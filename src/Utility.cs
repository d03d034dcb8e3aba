/*
 * Static helpers for device checks, number and time formatting, and reading typed values from
 * parsed JSON dictionaries. Others shuffle lists, pack two ints into one long, and parse time and
 * weekday strings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

public static class Utility
{
    public const string SD_SUFFIX = "_sd";
    public const string HD_SUFFIX = "_hd";
    /// <summary>
    /// Cache for IsTablet, filled on its first read.
    /// </summary>
    static bool isTablet = false;
    static bool isTabletCached = false;

    public static bool CheatsEnabled()
    {
        return false;
    }

    public static bool IsRetina
    {
        get
        {
            return false;
        }
    }

    public static bool IsTablet
    {
        get
        {
            if( !isTabletCached )
            {
      
                // Only Android and iPhone are measured; every other platform stays non-tablet.
                // Pixels divided by dots per inch give inches. E.g. 1536 by 2048 at 264 dpi gives
                // about 5.8 by 7.8 inches, a 9.7-inch diagonal, so a tablet. A dpi of 0 makes both
                // sides infinite, which counts as a tablet.
                if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
                {
                    // Calculate the physical size in inches of the device
                    float widthInInch = Screen.width/Screen.dpi;
                    float heightInInch = Screen.height/Screen.dpi;
                    double diagonalInDecimalInches = Mathf.Sqrt( Mathf.Pow( widthInInch, 2 ) + Mathf.Pow( heightInInch, 2 ) );
                    isTablet = diagonalInDecimalInches >= 6.0;
                }

                isTabletCached = true;
            }

            return isTablet;
        }
    }

    public static string ResolutionSuffix
    {
        get
        {
            return IsRetina ? HD_SUFFIX : SD_SUFFIX;
        }
    }

    public static T EnumFromString<T>(string valueStr, T defaultValue)
    {
        // Enum.IsDefined with a string matches exact, case-sensitive member names only, so "1" or
        // a name in the wrong case falls back to defaultValue.
        return string.IsNullOrEmpty(valueStr) || !Enum.IsDefined(typeof(T), valueStr) ? defaultValue : (T)Enum.Parse(typeof(T), valueStr);
    }

    public static string TimeToString( int totalSeconds, bool instantIfZero = false )
    {
        // E.g. 3725 gives "1h 02:05" and 59 gives "00:59". 3600 gives "1h " with a trailing space,
        // because zero minutes and seconds drop the clock part. Hours come from TotalHours, so
        // they can pass 24.
        if (totalSeconds <= 0)
            return instantIfZero ? "instant" : "00:00";
        TimeSpan ts = TimeSpan.FromSeconds(totalSeconds);
        int hours = (int)ts.TotalHours;
        int myMin = ts.Minutes;
        int mySec = ts.Seconds;
        string res = string.Empty;
        if (hours > 0)
            res = hours + "h ";
        if (myMin > 0 || mySec > 0)
            res += myMin.ToString("D2") + ":" + mySec.ToString("D2");
      
        return res;
    }

    public static Dictionary<string, object> jsonReadDictionary( Dictionary<string, object> serializedObject, string valueName)
    {
        // Returns null when the object is null, the key is missing or the value is not a
        // dictionary.
        return serializedObject != null && serializedObject.ContainsKey( valueName ) ? serializedObject[ valueName ] as Dictionary<string, object> : null;
    }

    public static string jsonReadString( Dictionary<string, object> serializedObject, string valueName, string defaultValue )
    {
        if( serializedObject != null && serializedObject.ContainsKey( valueName ) )
        {
            var buff = serializedObject[ valueName ];
            var str = buff as string;
            // A value that is present but is not a string also gives defaultValue.
            if( str != null )
                return str;
        }
        return defaultValue;
    }

    public static int jsonReadInt( Dictionary<string, object> serializedObject, string valueName, int defaultValue = 0 )
    {
        if( serializedObject != null && serializedObject.ContainsKey( valueName ) )
        {
            var buff = serializedObject[ valueName ];
            if( buff != null )
            {
                // Convert.ChangeType accepts values such as long, double or a numeric string.
                // Doubles round to the nearest even integer on a tie, so 3.7 becomes 4 and 2.5
                // becomes 2; out-of-range values and unparsable strings throw.
                var val = (int)Convert.ChangeType( buff, typeof( int ) );
                return val;
            }
        }
        return defaultValue;
    }

    public static float jsonReadFloat( Dictionary<string, object> serializedObject, string valueName, float defaultValue )
    {
        if( serializedObject != null && serializedObject.ContainsKey( valueName ) )
        {
            var buff = serializedObject[ valueName ];
            if( buff != null )
            {
                var val = (float)Convert.ChangeType( buff, typeof( float ) );
                return val;
            }
        }
        return defaultValue;
    }

    public static long jsonReadLong( Dictionary<string, object> serializedObject, string valueName, long defaultValue )
    {
        if( serializedObject != null && serializedObject.ContainsKey( valueName ) )
        {
            var buff = serializedObject[ valueName ];
            if( buff != null )
            {
                var val = (long)Convert.ChangeType( buff, typeof( long ) );
                return val;
            }
        }
        return defaultValue;
    }

    public static T jsonReadEnum<T>( Dictionary<string, object> serializedObject, string valueName, T defaultValue = default(T) )
    {
        // Only string values are parsed; any other value gives defaultValue.
        string buff = ( serializedObject != null && serializedObject.ContainsKey( valueName ) ) ? serializedObject[ valueName ] as string : null;
        return EnumFromString( buff, defaultValue );
    }

    public static string StatChanceToHumanReadable( float chanceValue )
    {
        // Turns a chance into the percentage of its complement, e.g. 0.25 gives "75.0".
        return StatMulToPercentsHumanReadable( 1f - chanceValue );
    }

    public static string StatMulToPercentsHumanReadable( float mulValue )
    {
        return string.Format( "{0:F1}", mulValue * 100 );
    }


    public static void Shuffle<T>( this IList<T> list )
    {
        // Fisher–Yates shuffle seeded from Unity's random generator. Each pass swaps the last
        // unshuffled slot n with a random slot from 0 to n.
        var rnd = new System.Random( UnityEngine.Random.Range( Int32.MinValue, Int32.MaxValue ) );
        int n = list.Count;
        while( n > 1 )
        {
            n--;
            var k = rnd.Next( n + 1 );
            T value = list[ k ];
            list[ k ] = list[ n ];
            list[ n ] = value;
        }
    }

    /// <summary>
    /// Same shuffle with a generator the caller supplies, so the same seed gives the same order.
    /// </summary>
    public static void Shuffle<T>( this IList<T> list, System.Random rnd )
    {
        int n = list.Count;
        while( n > 1 )
        {
            n--;
            var k = rnd.Next( n + 1 );
            T value = list[ k ];
            list[ k ] = list[ n ];
            list[ n ] = value;
        }
    }

    public static long MakeId( int a, int b )
    {
        // Puts a in the high 32 bits and adds b, e.g. (1, 2) gives 4294967298. A negative b is
        // sign-extended and borrows from the high part, so (1, -1) gives 4294967295.
        return ( (long)a << 32 ) + b;
    }

    /// <summary>
    /// Parts must come in h, m, s order with no spaces, and case is ignored. "1h30m" gives 1:30:00,
    /// "1h 30m" stops at the space and gives one hour, and "90s" gives 0:01:30 once TimeSpan
    /// carries the seconds over. Since every part is optional, a string that begins with any other
    /// character matches empty and gives zero.
    /// </summary>
    static readonly string TimeRegexStr = @"((?<hours>\d+?)h)?((?<minutes>\d+?)m)?((?<seconds>\d+?)s)?";

    public static TimeSpan ParseTime( string time_str )
    {
        var match = Regex.Match( time_str, TimeRegexStr, RegexOptions.IgnoreCase );

        var hours = match.Groups[ "hours" ].Success ? Convert.ToInt32( match.Groups[ "hours" ].Value ) : 0;
        var minutes = match.Groups[ "minutes" ].Success ? Convert.ToInt32( match.Groups[ "minutes" ].Value ) : 0;
        var seconds = match.Groups[ "seconds" ].Success ? Convert.ToInt32( match.Groups[ "seconds" ].Value ) : 0;

        return new TimeSpan( hours, minutes, seconds );
    }

    static readonly Dictionary<string, DayOfWeek> _days = new Dictionary<string, DayOfWeek>
    {
        { "monday", DayOfWeek.Monday },
        { "tuesday", DayOfWeek.Tuesday },
        { "wednesday", DayOfWeek.Wednesday },
        { "thursday", DayOfWeek.Thursday },
        { "friday", DayOfWeek.Friday },
        { "saturday", DayOfWeek.Saturday },
        { "sunday", DayOfWeek.Sunday },
    };

    public static DayOfWeek ParseDay( string day_str )
    {
        // Lower-cases the name before the lookup, so "Monday" works. An unknown name throws
        // KeyNotFoundException, and null throws NullReferenceException.
        return _days[ day_str.ToLower() ];
    }
}
