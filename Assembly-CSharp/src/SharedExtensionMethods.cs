/*
 * Formats time spans and walks a BigDB table in batches. IterateObjects reads a marker object's
 * Iterator value, starting a new pass with the next value unless continuing. It then repeatedly
 * loads up to 500 objects by the Iterator index and feeds them one at a time to the caller's
 * callback. Each object the callback accepts is stamped with the pass value and saved, which
 * removes it from the range the next load requests, so the walk ends when a load returns nothing.
 * Any failure stops the walk and is reported through complete.
 */
using System;
using LanleVo.Simulation;
using PlayerIOClient;

public static class SharedExtensionMethods
{
    public static string ToShortString(this TimeSpan timeSpan)
    {
        // Days are not padded and the other parts are two digits, so 1 day, 2 h, 3 min and 4 s
        // gives "1:02:03:04".
        string result = string.Format("{0}:{1:00}:{2:00}:{3:00}",
            timeSpan.Days,
            timeSpan.Hours,
            timeSpan.Minutes,
            timeSpan.Seconds);

        return result;
    }

    public static void IterateObjects(this PlayerIOClient.BigDB bigDB, string table, bool isContinue, System.Action<PlayerIOClient.DatabaseObject, System.Action<bool, string>> objProcessingCallback, System.Action<bool, string> complete)
    {
        bigDB.LoadSingle(
            table,
            "Iterator",
            new object[] {},
            (DatabaseObject obj) =>
            {
// A table with no marker object counts as an empty, successful walk.
if( obj == null )
{
    complete(true, string.Empty);
    return;
}
                int iteratorValue = obj.GetInt("Iterator");

                // With isContinue the current value is reused, so objects already stamped with it
                // fall outside the range and are skipped; otherwise the value is increased to
                // begin a fresh pass.
                if (!isContinue)
                {
                    ++iteratorValue;
                }
                IterateObjects(bigDB, table, iteratorValue, objProcessingCallback, complete);
            },
            (PlayerIOError error) =>
            {
                complete(false, error.ToString());
            });
    }

    static void IterateObjects(this PlayerIOClient.BigDB bigDB, string table, int iteratorValue, System.Action<PlayerIOClient.DatabaseObject, System.Action<bool, string>> objProcessingCallback, System.Action<bool, string> complete)
    {
        // NOTE: We're intentionally using a synchronous loop here to prevent
        // too many requests from being sent by the loop, but we're using
        // an asynchronous call on each object within the loop.

        bool readyForNext = true;

        bool done = false;

        // The loop spins until a callback sets readyForNext or done, so only one range load is in
        // flight at a time.
        while (!done)
        {
            if (!readyForNext)
            {
                continue;
            }

            readyForNext = false;

            // Requests up to 500 objects from the Iterator index in the range from iteratorValue -
            // 1 to 0, which excludes objects already stamped with iteratorValue.
            bigDB.LoadRange(
                table,
                "Iterator",
                new object[]
                    {
                    },
                iteratorValue - 1,
                0,
                500,
                (DatabaseObject[] objs) =>
                {
                    if (objs.Length == 0)
                    {
                        done = true;
                        complete( true, string.Empty );
                        return;
                    }

                    IterateObjectsProcess(
                        bigDB, 
                        objs, 
                        iteratorValue,
                        objProcessingCallback,
                        (bool result, string resultString) => 
                        {
                            if (!result)
                            {
                                done = true;
                                complete(false, resultString);
                                return;
                            }

                            readyForNext = true;
                        });
                },
                (PlayerIOError error) =>
                {
                    done = true;

                    complete(false, error.ToString());
                });
        }
    }

    /// <summary>
    /// Hands objects to the callback one at a time; the callback must invoke its continuation, or
    /// the loop never advances.
    /// </summary>
    static void IterateObjectsProcess(this PlayerIOClient.BigDB bigDB, PlayerIOClient.DatabaseObject[] objs, int iteratorValue, System.Action<PlayerIOClient.DatabaseObject, System.Action<bool, string>> objProcessingCallback, System.Action<bool, string> complete)
    {
        if (objs.Length == 0)
        {
            complete(true, string.Empty);
            return;
        }

        bool readyForNext = true;

        int objIndex = 0;

        bool done = false;

        while (!done)
        {
            if (!readyForNext)
            {
                continue;
            }

            readyForNext = false;

            if (objIndex >= objs.Length)
            {
                complete(true, string.Empty);
                return;
            }

            DatabaseObject curObj = objs[objIndex];

            ++objIndex;

            objProcessingCallback(
                curObj,
                (bool result, string resultReason) =>
                {
                    if (!result)
                    {
                        done = true;
                        complete(false, resultReason);
                        return;
                    }

                    // Only accepted objects are stamped; a StaleVersion save error skips the
                    // object and continues, while any other error ends the walk.
                    curObj.Set("Iterator", iteratorValue);
                    curObj.Save(
                        true,
                        () =>
                        {
                            readyForNext = true;
                        },
                        (PlayerIOError error) =>
                        {
                            if (error.ErrorCode == ErrorCode.StaleVersion)
                            {
                                readyForNext = true;
                            }
                            else
                            {
                                done = true;
                                complete(false, error.ToString());
                            }
                        });
                });
        }
    }
}
