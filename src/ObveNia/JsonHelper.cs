/*
 * Thin static wrappers over Json.NET with its default settings, used to turn objects into JSON
 * strings and back, including lists.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ObveNia
{
    public class JsonHelper
    {
        public static String SerializeObject(Object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        public static T DeserializeJsonToObject<T>(String json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static List<T> DeserializeJsonToList<T>(String json)
        {
            return JsonConvert.DeserializeObject<List<T>>(json);
        }
    }
}
