/*
 * Builds a flat JSON object from a string dictionary with each quote written as %22 so it can sit
 * in a query string; an empty dictionary returns null, and keys and values are not escaped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelroBex.Commons
{
    public class Methods
    {
        public static string CreateServiceParams(Dictionary<string, string> param)
        {
            if (param.Count < 1)
                return null;

            StringBuilder _param = new StringBuilder();

            for (int i = 0; i < param.Count; i++)
            {
                _param.Append("%22");
                _param.Append(param.ElementAt(i).Key);
                _param.Append("%22:%22");
                _param.Append(param.ElementAt(i).Value);
                _param.Append("%22,");
            }

            // Every pair ends with a comma, so Trim drops only the last one: {a=1, b=2} gives
            // {%22a%22:%221%22,%22b%22:%222%22}.
            return "{" + _param.ToString().Trim(',') + "}";
        }
    }
}
