/*
 * Holds four flags that choose which kinds of differences are reported (added, deleted, changed,
 * unchanged) and sets them from a short letter string. The constructor sets defaults,
 * ParseCmdString replaces them, and any parsing failure leaves an explanation in ErrorMessage.
 */
using System;

namespace MpDiff.Core
{
        public class VerbositySpecifier
        {
            private Boolean added;
            private Boolean deleted;
            private Boolean changed;
            private Boolean unchanged;
            /// <summary>
            /// Null until the first ParseCmdString call. Messages are appended with CRLF and never
            /// cleared, so they build up over repeated failed calls.
            /// </summary>
            private string errMsg;

            /// <summary>
            /// By default every kind of difference is reported except unchanged items.
            /// </summary>
            public VerbositySpecifier()
            {
                added = true;
                deleted = true;
                changed = true;
                unchanged = false;
            }

            public Boolean Added
            {
                get { return added; }
                set { added = value; }
            }

            public Boolean Deleted
            {
                get { return deleted; }
                set { deleted = value; }
            }

            public Boolean Changed
            {
                get { return changed; }
                set { changed = value; }
            }

            public Boolean Unchanged
            {
                get { return unchanged; }
                set { unchanged = value; }
            }

            public string ErrorMessage
            {
                get { return errMsg; }
            }

            /// <summary>
            ///  c = changed
            ///  u = unchanged
            ///  d = deleted
            ///  a = added
            ///  e = everything (changed, deleted, added and unchanged)
            ///  b = accepted, no effect
            /// </summary>
            /// <param name="cmdStr">sequence of characters</param>
            /// <returns>true if everything ok, else false</returns>
            public Boolean ParseCmdString(string cmdStr)
            {
                if (errMsg == null)
                    errMsg = "";

                // Returning here leaves the flags as they were, unlike an unknown letter, which
                // fails only after the flags have been reset.
                if (cmdStr == null  ||  cmdStr.Length < 1)
                {
                    errMsg +=  "ERROR: verbosity string not specified or zero length\r\n";
                    return false;
                }

                // Reset all to false
                added = false;
                deleted = false;
                unchanged = false;
                changed = false;

                // set to upper case letters
                cmdStr = cmdStr.ToUpper();

                // get character array
                char[] c = cmdStr.ToCharArray();

                // Upper-casing first means lower case letters work too. Letters add to each other,
                // so "ac" turns on added and changed only, and repeated letters do no harm.
                for (int i = 0; i < cmdStr.Length; i++)
                {
                    switch (c[i])
                    {
                        case 'A':
                            added = true;
                            break;
                        case 'C':
                            changed = true;
                            break;
                        case 'D':
                            deleted = true;
                            break;
                        case 'U':
                            unchanged = true;
                            break;
                        case 'E':
                            added = true;
                            changed = true;
                            deleted = true;
                            unchanged = true;
                            break;
                        case 'B':
                            break;
                        // Parsing stops at the first unknown letter but keeps flags set by earlier
                        // letters. For "aX", added stays true, the other three stay false, and
                        // false is returned.
                        default:
                            errMsg += "ERROR: unknown verbosity character '" + c[i] + "'\r\n";
                            return false;
                    }
                }

                // Also true for a string of only 'b' letters, which leaves all four flags false.
                return true;
            }
        }
}
