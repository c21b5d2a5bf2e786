/*
 * Converts a JSON string to a list of objects and back.
 */
using System.Collections.Generic;

namespace BestHTTP.SocketIO.JsonEncoders
{
    public interface IJsonEncoder
    {
        List<object> Decode(string json);

        string Encode(List<object> obj);
    }
}
