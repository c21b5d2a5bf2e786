namespace Valrinor.SDK
{
    /// <summary>
    /// The outcome of an SDK call: a code (NZResultCode.Success or a failure) and a description.
    /// </summary>
    public class NZResult
    {
        public static class NZResultCode
        {
            public const int Success = 200;
            public const int BadRequest = 400;
            public const int AuthFailure = 401;
            public const int NotAuthorized = 403;
            /// <summary>No answer is defined for the request (the simulation has none for its URI).</summary>
            public const int NotSupported = 501;
            public const int ClientException = 9000;
            public const int InvalidParameter = 9001;
            public const int NotInitialized = 9002;
            public const int UserCanceled = 9003;
            public const int NetworkFailure = 9004;
            public const int IdpAuthFailure = 9005;
        }

        public NZResult(int code, string description)
        {
            this.code = code;
            this.description = description;
        }

        public int code { get; private set; }
        public string description { get; private set; }

        public bool isSuccess
        {
            get { return this.code == NZResultCode.Success; }
        }

        public static NZResult Create(int code)
        {
            return new NZResult(code, null);
        }

        public static NZResult Create(int code, string description)
        {
            return new NZResult(code, description);
        }

        public override string ToString()
        {
            return "NZResult(" + this.code + ", " + this.description + ")";
        }
    }

    /// <summary>
    /// A result that carries the call's content (default(T) when the call failed).
    /// </summary>
    public class NZResult<T> : NZResult
    {
        public NZResult(int code, string description) : base(code, description)
        {
        }

        public NZResult(int code, string description, T content) : base(code, description)
        {
            this.content = content;
        }

        public T content { get; private set; }

        public override string ToString()
        {
            return "NZResult(" + this.code + ", " + this.description + ", " + this.content + ")";
        }
    }
}
