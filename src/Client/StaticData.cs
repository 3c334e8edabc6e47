/*
 * Extension helpers that turn a finished UnityWebRequest into a typed model by deserializing its
 * text body with Newtonsoft.Json, and that convert one model type into another through a JSON
 * round trip. Request failures are logged with Unity's Debug instead of being thrown. JSON member
 * errors are logged and skipped, so a caller gets back either the parsed object or the value it
 * passed in.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.Networking;

namespace Template.Client
{
    public static class StaticData
    {
        /// <summary>
        /// Returns the deserialized body on success. On a network or HTTP error it logs the body
        /// and the error text and returns dataModel unchanged, so callers assign the result back,
        /// e.g. model = model.ReturnResponseData(uwr, false).
        /// </summary>
        public static T ReturnResponseData<T>(this T dataModel, UnityWebRequest uwr, bool debug)
        {
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.LogError(uwr.downloadHandler.text);
                Debug.LogError(uwr.error);
            }
            else
            {
                string _resultText = uwr.downloadHandler.text;

                if (debug) 
                {
                    Debug.Log("Call response:\n" + _resultText);
                }

                // Marking each error handled makes Json.NET log the failing member and carry on,
                // so one malformed field does not abort the whole model.
                var jsonSettings = new JsonSerializerSettings { Error = (sender, args) =>
                {
                    Debug.LogError(args.ErrorContext.Error.Message);
                    args.ErrorContext.Handled = true;
                }};
                
                // JSON nulls are skipped, so fields keep their initial values, such as the empty
                // lists that the models create in their field initializers.
                jsonSettings.NullValueHandling = NullValueHandling.Ignore;
                // An empty body or the literal null yields a null model, which the debug branch
                // below reports.
                dataModel = JsonConvert.DeserializeObject<T>(_resultText, jsonSettings);

                if (debug) 
                {
                    Debug.Log(
                        dataModel != null
                            ? "dataModel Serialization:\n" +
                              JsonConvert.SerializeObject(dataModel, Formatting.Indented)
                            : "null dataModel for Serialization");
                }
            }

            return dataModel;
        }

        public static void ConvertResponseData<T>(this T dataModel, UnityWebRequest uwr, bool debug)
        {
            // Uses the same failure test as ReturnResponseData, logging the body and error message
            // for either a network error or an HTTP error status.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.LogError(uwr.downloadHandler.text);
                Debug.LogError(uwr.error);
            }
            else
            {
                string _resultText = uwr.downloadHandler.text;

                if (debug) 
                {
                    Debug.Log(_resultText);
                }

                var jsonSettings = new JsonSerializerSettings();
                jsonSettings.NullValueHandling = NullValueHandling.Ignore;
                // Fills the caller's own model, since this method returns nothing; Replace gives its
                // lists and objects the body's values as a fresh deserialization would.
                jsonSettings.ObjectCreationHandling = ObjectCreationHandling.Replace;
                JsonConvert.PopulateObject(_resultText, dataModel, jsonSettings);
            }
        }

        /// <summary>
        /// Converts originalObject into T by serializing it and reading the JSON back, so members
        /// are matched by JSON name and those T lacks are dropped. Replace makes Json.NET build new
        /// lists and objects instead of filling the ones T's initializers create.
        /// </summary>
        public static T ReturnDataModel<T,T2>(this T dataModel, T2 originalObject)
        {
            string _serialized = JsonConvert.SerializeObject(originalObject);
            var jsonSettings = new JsonSerializerSettings();
            jsonSettings.ObjectCreationHandling = ObjectCreationHandling.Replace;
            return JsonConvert.DeserializeObject<T>(_serialized, jsonSettings);
        }

       
    }
}
