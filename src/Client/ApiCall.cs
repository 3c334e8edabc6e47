/*
 * Describes one configured endpoint: its path, an optional full override URL, and header and
 * parameter lists keyed by description. SetFullUrl computes the full URL and caches it in a
 * private field, so ReturnFullUrl returns null until SetFullUrl has run.
 * OAuthData.ReturnApiCallByDescription runs SetFullUrl on each lookup. The getters and updaters
 * search by description, take the first match, and log a warning when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using UnityEngine;

namespace Template.Client
{
    [Serializable]
    public class ApiCall
    {
        public string description;
        public string uri;
        public string overrideUrl;
        public List<Parameter> headers = new List<Parameter>();
        public List<Parameter> parameters = new List<Parameter>();

        private string fullUrl;
        
        public void SetFullUrl(string baseUrl)
        {
	        // Without an override, the base URL and uri are joined as they are, with no slash
	        // added: base B/ and uri api/x give B/api/x.
	        fullUrl = Helpers.Tools.IsNullOrEmpty(overrideUrl) ? baseUrl + uri : overrideUrl;
        }

        public string ReturnFullUrl()
        {
            return fullUrl;
        }

        public string ReturnHeaderValueByKey(string key)
        {
            Parameter _parameter = headers.FirstOrDefault(p => p.description == key);
            if (_parameter == null)
            {
                Debug.LogWarning(key + " header not exists");
                return null;
            }
            return _parameter.value;
        }
        
        public string ReturnParameterValueByKey(string key)
        {
            Parameter _parameter = parameters.FirstOrDefault(p => p.description == key);
            if (_parameter == null)
            {
                Debug.LogWarning(key + " parameter not exists");
                return null;
            }
            return _parameter.value;
        }
        
        public bool UpdateHeader(string key, string value, bool replace)
        {
            Parameter param = headers.FirstOrDefault(p => p.description == key);
            if (param != null)
            {
                // Append mode concatenates onto the stored value, so an existing Bearer plus abc
                // gives Bearerabc; any separator must be part of one of the two strings.
                param.value = replace ? value : param.value + value;
                return true;
            }

            Debug.LogWarning("Header: " + key + " not found");
            return false;
        }

        public bool UpdateParameter(string parameter, string value, bool replace)
        {
            Parameter param = parameters.FirstOrDefault(p => p.description == parameter);
            if (param != null)
            {
                // Parameters follow the same replace-or-append rule as headers.
                param.value = replace ? value : param.value + value;
                return true;
            }

            Debug.LogWarning("Parameter: " + parameter + " not found");
            return false;
        }
    }

    [Serializable]
    public class Parameter
    {
        public string description;
        public string value;
    }
}
