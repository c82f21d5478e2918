/*
 * Keeps the list of recent phone numbers in memory and mirrors it to shared preferences as one
 * semicolon-joined string. The static constructor loads the list on first use; it imports a legacy
 * text file once and then marks the import as done. Add, Set and RemoveAt save right after
 * changing the list. AddFirst replaces the list without saving, so the change is stored only by a
 * later Save or by a method that saves.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using System.IO;
using Java.IO;
using Android.Content;

namespace Lanvetro.LongDistance
{
    public static class PhoneNumbers
    {
        /// <summary>
        /// Field initializers run before the static constructor body, so this is ready when
        /// LoadStoredPhoneNumbers runs.
        /// </summary>
        private static readonly ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences(Android.App.Application.Context.PackageName, Android.Content.FileCreationMode.Private);
        private static List<string> numbers;

        static PhoneNumbers()
        {
            LoadStoredPhoneNumbers();
        }

        public static IList<string> List
        {
            get 
            {
                // Exposes the live list; changes made through it are not saved until Save is
                // called.
                return numbers;
            }
        }

        public static int Count
        {
            get 
            {
                return numbers.Count;
            }
        }

        public static void Add(string number)
        {
            numbers.Add(number);
            Save();
        }

        public static bool Contains(string number)
        {
            return numbers.Contains(number);
        }

        public static string Get(int index)
        {
            return numbers[index];
        }

        public static void Set(int index, string value)
        {
            numbers[index] = value;
            Save();
        }

        public static void RemoveAt(int index)
        {
            numbers.RemoveAt(index);
            Save();
        }

        public static void AddFirst(string number)
        {
            // Moves the number to the front and drops its other copies; for example, x, y, z with
            // y gives y, x, z.
            List<string> newlist = new List<string>(numbers.Count + 1);
            newlist.Add(number);
            foreach (string n in numbers)
            {
                if (!n.Equals(number))
                {
                    newlist.Add(n);
                }
            }
            numbers = newlist;
        }

        public static bool IsValidPhoneNumber(string number)
        {
            // Accepts any text that is not null, empty or only whitespace; digits are not checked.
            return !String.IsNullOrWhiteSpace(number);
        }

        private static void LoadStoredPhoneNumbers()
        {
            if (prefs.GetBoolean("Imported2.0", false))
            {
                // An empty stored string splits into one empty entry, which the validity check
                // filters out, leaving an empty list.
                string[] numarray = prefs.GetString("RecentNumbers", "").Split(';');
                numbers = new List<string>(numarray.Length + 1);
                foreach (string n in numarray)
                {
                    if (IsValidPhoneNumber(n))
                    {
                        numbers.Add(n);
                    }
                }
            }
            else
            {
                try
                {
                    using Stream instream = Android.App.Application.Context.OpenFileInput("DialNumbers.txt");
                    StringBuilder sb = new StringBuilder();
                    using StreamReader sr = new StreamReader(instream);
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Lines containing Select are skipped, and the rest are joined without
                        // separators before splitting on semicolons.
                        if (!line.Contains("Select"))
                        {
                            sb.Append(line);
                        }
                    }
                    string numbersstring = sb.ToString();
                    string[] numarray = numbersstring.Split(';');
                    numbers = new List<string>(numarray);
                    // A leading entry containing Recent is dropped; unlike the stored format,
                    // entries here are not validity-checked.
                    if (numarray.Length > 0 && numarray[0].Contains("Recent"))
                    {
                        numbers.RemoveAt(0);
                    }
                }
                catch (Java.IO.FileNotFoundException)
                {
                    numbers = new List<string>();
                }
                // Runs after a successful read or a missing file alike, so the flag is set and the
                // legacy file deleted either way; later loads read preferences.
                ISharedPreferencesEditor prefedit = prefs.Edit();
                prefedit.PutString("RecentNumbers", String.Join(";", numbers));
                prefedit.PutBoolean("Imported2.0", true);
                prefedit.Commit();
                Android.App.Application.Context.DeleteFile("DialNumbers.txt");
            }
        }

        public static void Save()
        {
            ISharedPreferencesEditor prefedit = prefs.Edit();
            prefedit.PutString("RecentNumbers", String.Join(";", numbers));
            prefedit.Commit();
        }
    }
}
