/*
 * Wraps the game's native model-loading calls, so callers can request a model by id, poll IsLoaded
 * until it reports loaded, and later release it.
 */
using System;
using GTA.Native;

namespace Selvedex.ModLib
{
    public static class ModelUtil
    {
        public static void Request(int id)
        {
            Function.Call(Hash.REQUEST_MODEL, id);
        }
        public static Boolean IsLoaded(int id)
        {
            return Function.Call<Boolean>(Hash.HAS_MODEL_LOADED, id);
        }
        public static void MarkAsNoLongerNeeded(int hashKey)
        {
            Function.Call(Hash.SET_MODEL_AS_NO_LONGER_NEEDED, hashKey);
        }
    }
}
