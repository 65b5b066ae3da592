/*
 * Converts BIMLib model objects to and from JSON with Newtonsoft.Json's JsonConvert, holding no
 * state of its own. DeserializeDoc is the only method that catches errors. The other methods let
 * any exception from JsonConvert reach the caller.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using BIMLib.Models;
using Newtonsoft.Json;

namespace BIMLib.Common
{
    public static class JsonHelper
    {
        /// <summary>
        /// Any exception is swallowed and null is returned, for example on malformed JSON or a null
        /// string, so callers must check for null.
        /// </summary>
        public static ObservableCollection<BIMLib.Models.DocModel> DeserializeDoc(string docStr)
        {
            try
            {
                return JsonConvert.DeserializeObject<ObservableCollection<BIMLib.Models.DocModel>>(docStr);
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike DeserializeDoc, parse errors here are thrown to the caller.
        /// </summary>
        public static BIMLib.Models.LayoutModel DeserializeLayout(string str)
        {
            return JsonConvert.DeserializeObject<BIMLib.Models.LayoutModel>(str);
        }

        public static BIMLib.Models.ProjectModel DeserializeProject(string str)
        {
            return JsonConvert.DeserializeObject<BIMLib.Models.ProjectModel>(str);
        }
        public static BIMLib.Models.FloorModel DeserializeFloor(string str)
        {
            return JsonConvert.DeserializeObject<BIMLib.Models.FloorModel>(str);
        }

        public static string SerializeFloor(BIMLib.Models.FloorModel floor)
        {
            return JsonConvert.SerializeObject(floor);
        }

        /// <summary>
        /// Serializes any object with JsonConvert's default settings.
        /// </summary>
        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
