/*
 * Turns a text command into a deferred gateway call: the name and its one run of digits are split
 * apart, and the returned delegate calls SetDemoProfileAndEnable only when invoked. Empty,
 * malformed or unknown commands yield null; only SetActiveProfile with an unmapped digit throws.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Fentetia.Interop;

namespace Fentetia.Pcee.Demo
{
    public class CommandParser
    {
        private IFentetiaGateway gateway;

        public CommandParser(IFentetiaGateway gateway)
        {
            this.gateway = gateway;
        }

        /// <summary>
        ///     Parses the command, checking to see if it is a command.
        /// </summary>
        public Action GetCommand(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;

            text = text.Trim();

            // The capturing group keeps the digits, so "SetActiveProfile2" splits into
            // "SetActiveProfile", "2" and an empty trailing item; a second digit run gives five
            // items.
            string[] result = Regex.Split(text, @"(\d+)");

            // we should have 3 items
            if (result.Length != 3)
            {
                return null;
            }

            Action setFentetiaEnable = null;

            switch (result[0])
            {
                case "SetActiveProfile":
                    // Only "0" to "3" map; "12" or "4" gives null.
                    int? profile = GetDemoProfile(result[1]);

                    if (profile == null)
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Invalid command: '{0}'", text));
                    }

                    return () =>
                    {
                        // IsFentetiaEnabled is read when the action runs, so the current enable
                        // state is kept.
                        this.gateway.SetDemoProfileAndEnable(profile.Value, this.gateway.IsFentetiaEnabled);
                    };

                case "SetFentetiaEnable":
                    if (setFentetiaEnable == null)
                    {
                        setFentetiaEnable = () =>
                        {
                            // The assignment stores the new flag on the gateway and passes it on;
                            // only "1" enables, so "0" or "2" both disable.
                            this.gateway.SetDemoProfileAndEnable(TransformToDemoProfile(this.gateway.ActiveProfile),
                                this.gateway.IsFentetiaEnabled = (result[1] == "1"));
                        };
                    }

                    return setFentetiaEnable;
            }

            return null;
        }

        private static int? GetDemoProfile(string profileId)
        {
            switch (profileId)
            {
                case "0": return 224;
                case "1": return 225;
                case "2": return 226;
                case "3": return 227;
            }

            return null;
        }

        /// <summary>
        /// Profiles 224 to 227 pass through, 0 to 3 map onto them, and any other value falls back
        /// to 224.
        /// </summary>
        private static int TransformToDemoProfile(int profileId)
        {
            switch (profileId)
            {
                case 224:
                case 225:
                case 226:
                case 227:

                    return profileId;

                case 0:
                    return 224;

                case 1:
                    return 225;

                case 2:
                    return 226;

                case 3:
                    return 227;

                default:
                    return 224;
            }
        }
    }
}
