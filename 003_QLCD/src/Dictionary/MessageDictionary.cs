/*
 * Maps fixed integer keys 1 to 12 to user-facing message texts. Some texts contain a {0}
 * placeholder, which GetMessage returns unformatted.
 */
using System.Collections.Generic;

namespace Q_LCD.Dictionary
{
    public static class MessageDictionary
    {
        private static readonly Dictionary<int, string> Messages = new Dictionary<int, string>
        {
        {1, "Encode OK!"},
        {2, "Encode Fail!"},
        {3, "Project has been changed. Do you want to save?"},
        {4, "This is not a {0} project file."},
        {5, "Name can not empty."},
        {6, "Name cannot start with numbers."},
        {7, "{0} already exist! Please rename it."},
        {8, "Can't open file '{0}'. It is no valid file."},
        {9, "Please input the client name!"},
        {10, "Please input the password!"},
        {11,"The client name is incorrect!"},
        {12,"The password is incorrect!"}

        };
        public static string GetMessage(int indexKey)
        {
            var msg = string.Empty;
            // A key outside 1 to 12 yields string.Empty rather than throwing, so callers never
            // receive null.
            if (Messages != null && Messages.ContainsKey(indexKey))
            {
                msg = Messages[indexKey];
            }
            return msg;
        }

    }
}
