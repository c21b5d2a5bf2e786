/*
 * Response envelope: a numeric code, a message, an error action name and a Result payload.
 */
using UnityEngine;

namespace Zenletia.Model
{
    public class ApiResponse
    {
        public int code { get; set; }

        public string msg { get; set; }

        public string errorAction { get; set; }

        public Result result { get; set; }
    }
}
