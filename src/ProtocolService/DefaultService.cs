/*
 * Provides a general-purpose service whose request and response are plain parameter maps. It hands
 * them to CoRequest through the base class's abstract members.
 */
using UnityEngine;

namespace ProtocolService
{
    public class DefaultService : ProtocolServiceBase
    {
        //
        // request
        //
        public class Request : ProtocolRequest
        { }
        public  Request request = new Request();


        //
        // response
        //
        public class Response : ProtocolResponse
        {
            public uint status = 0;

            /// <summary>
            /// 文字列で出力
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // Appends the status field after the parameter dump.
                return base.ToString() + "\nstatus:" + status;
            }
        }
        public  Response response = new Response();


        //
        // constructor
        //
        public DefaultService() { }

        //
        // Override
        //
        public override string url { get; set; }

        public override ProtocolRequest requestObject
        {
            get { return request; }
        }

        public override ProtocolResponse responseObject
        {
            get { return response; }
            // A response that is not a Response stores null, since as fails.
            set { response = value as Response; }
        }
    }
}
