// Stand-in for the Avest token's vendor library (a device that can't be had here). It keeps the
// static members that LDD2 calls and signs with HMAC-SHA256 under a fixed stand-in key, so that
// the stand-in bank server can check the signature. There is no token and no password form.
using Avest.bee.base_;
using System;

namespace dotNetAmi.crypt
{
    public static class CommonAvCryptMail
    {
        private static bool initialized = false;
        private static bool loggedIn = false;

        public static void Init()
        {
            initialized = true;
        }

        public static void Login()
        {
            if (!initialized)
            {
                throw new InvalidOperationException("Хранилище не инициализировано");
            }
            loggedIn = true;
        }

        public static byte[] SignData(byte[] data)
        {
            if (!initialized || !loggedIn)
            {
                throw new InvalidOperationException("Нет входа в хранилище: нужны Init и Login");
            }
            return StandInKey.Sign(data);
        }

        public static void Logout()
        {
            loggedIn = false;
        }

        public static void Shutdown()
        {
            loggedIn = false;
            initialized = false;
        }
    }
}
