using System;
using System.Collections.Generic;

using Valrinor.SDK.Internal;

using Valrinor.Base;

namespace Valrinor.SDK
{
    /// <summary>
    ///  Google Games Services plugin class.
    /// </summary>
    public sealed class NZGoogleGames
    {
        /// <summary>
        /// Achievement calls, each split into a private worker that sends the request and a public
        /// wrapper that starts it and ignores its result.
        /// </summary>
        public class NZAchievements
        {
            private static NZResult _Unlock(String id)
            {
                // The Logger scope is disposed when the worker returns, so it spans the whole
                // request.
                using (new Valrinor.Internal.Logger()) {
                    return InterfaceBroker.Request ("Valrinor://GoogleGamesAchievements.unlock",
                                                    delegate() {
                                                        // The argument dictionary is built inside a delegate
                                                        // handed to the broker rather than passed directly.
                                                        // The key "id" carries the achievement id as given,
                                                        // including null.
                                                        var args = new Dictionary<String, object>();
                                                        args.Add ("id", id);
                                                        return args;
                                                    },
                                                    null
                    ).Acquire(false);
                }
            }

            public static void Unlock(String id)
            {
                // Returns at once, and the discarding callback means a failed unlock gives the
                // caller no signal.
                Async.RunAsync(delegate() { return NZGoogleGames.NZAchievements._Unlock(id); },
                               delegate(NZResult _) {});
            }


            private static NZResult _Reveal(String id)
            {
                using (new Valrinor.Internal.Logger()) {
                    return InterfaceBroker.Request ("Valrinor://GoogleGamesAchievements.reveal",
                                                    delegate() {
                                                        var args = new Dictionary<String, object> ();
                                                        args.Add ("id", id);
                                                        return args;
                                                    },
                                                    null
                    ).Acquire (false);
                }
            }

            public static void Reveal(String id)
            {
                Async.RunAsync(delegate() { return NZGoogleGames.NZAchievements._Reveal(id); },
                               delegate(NZResult _) {});
            }

            private static NZResult _Increment(string id, int numSteps)
            {
                using (new Valrinor.Internal.Logger()) {
                    return InterfaceBroker.Request ("Valrinor://GoogleGamesAchievements.increment",
                                                    delegate() {
                                                        var args = new Dictionary<String, object> ();
                                                        args.Add ("id", id);
                                                        // numSteps goes in as a plain int with no range
                                                        // check, so zero or negative values are sent
                                                        // unchanged.
                                                        args.Add ("numSteps", numSteps);
                                                        return args;
                                                    },
                                                    null
                    ).Acquire (false);
                }
            }

            public static void Increment(String id, int numSteps)
            {
                Async.RunAsync(delegate() { return NZGoogleGames.NZAchievements._Increment(id, numSteps); },
                               delegate(NZResult _) {});
            }

            private static NZResult _SetSteps(string id, int numSteps)
            {
                using (new Valrinor.Internal.Logger()) {
                    // Same shape as increment and with the same id and numSteps arguments; only
                    // the URI differs.
                    return InterfaceBroker.Request ("Valrinor://GoogleGamesAchievements.setSteps",
                                                    delegate() {
                                                        var args = new Dictionary<String, object> ();
                                                        args.Add ("id", id);
                                                        args.Add ("numSteps", numSteps);
                                                        return args;
                                                    },
                                                    null
                    ).Acquire (false);
                }
            }

            public static void SetSteps(String id, int numSteps)
            {
                Async.RunAsync(delegate() { return NZGoogleGames.NZAchievements._SetSteps(id, numSteps); },
                               delegate(NZResult _) {});
            }
            
            
            private static NZResult _ShowAchievementView()
            {
                using (new Valrinor.Internal.Logger()) {
                    return InterfaceBroker.Request ("Valrinor://GoogleGamesAchievements.showAchievementView",
                                                    delegate() {
                        // There are no arguments, but an empty dictionary is still sent.
                        return new Dictionary<String, object> ();
                    },
                                                    null
                    ).Acquire (false);
                }
            }

            /// <summary>
            /// Opens the achievement screen through the broker, and the outcome is discarded like
            /// that of the other achievement wrappers.
            /// </summary>
            public static void ShowAchievementView()
            {
                Async.RunAsync(delegate() { return _ShowAchievementView(); },
                               delegate(NZResult _) {});
            }
        }

        public static bool isLoggedIn {
            get {
                // Uses the typed overload, whose extra delegate receives the code, description and
                // content and maps them to the bool carried in the content.
                return InterfaceBroker.Request<bool>("Valrinor://GoogleGames.isLoggedIn",
                                               delegate() {
                    return new Dictionary<String, object>();
                },
                                               delegate(int code, String description, Dictionary<String, object> contents) {
                    // The indexer throws if the reply lacks "isLoggedIn", and the unboxing cast
                    // throws if the value is not a boxed bool.
                    return (bool) contents["isLoggedIn"];
                },
                                               null).Acquire(false).content;
            }
        }

        /// <summary>
        /// Parameterless worker behind the public Login; overload resolution picks it from the
        /// lambda in Login(callback) because the lambda passes no arguments.
        /// </summary>
        private static NZResult Login()
        {
            using (new Valrinor.Internal.Logger()) {
                return InterfaceBroker.Request("Valrinor://GoogleGames.login",
                                               delegate() {
                                                   return new Dictionary<String, object>();
                                               },
                                               null).Acquire(false);
            }
        }

        /// <summary>
        /// Start Google Play Games login Activity.
        /// </summary>
        /// <param name="callback">Called method when its done.</param>
        public static void Login(Action<NZResult> callback)
        {
            // Unlike the achievement wrappers, this passes the result to the caller's callback.
            Async.RunAsync(() => NZGoogleGames.Login(), callback); 
        }

        /// <summary>
        /// Mirrors the login worker but uses the logout URI.
        /// </summary>
        private static NZResult Logout()
        {
            using (new Valrinor.Internal.Logger()) {
                return InterfaceBroker.Request("Valrinor://GoogleGames.logout",
                                               delegate() {
                                                   return new Dictionary<String, object>();
                                               },
                                               null).Acquire(false);
            }
        }

        /// <summary>
        /// Log out from Google Play Games
        /// </summary>
        /// <param name="callback">Callback method when its done.</param>
        public static void Logout(Action<NZResult> callback)
        {
            // Runs the parameterless Logout above, not this method again, and passes its result to
            // the callback.
            Async.RunAsync(() => NZGoogleGames.Logout(), callback); 
        }
    }
}
