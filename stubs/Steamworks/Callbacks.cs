// Stand-in for Steamworks.NET (Steam API wrapper): Callback<T> and CallResult<T>, delivered by SteamAPI.RunCallbacks.
namespace Steamworks
{
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private DispatchDelegate m_Func;

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T> { m_Func = func };
            LocalSteam.Listen(typeof(T), data => callback.m_Func((T)data));
            return callback;
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate m_Func;
        private ulong m_hAPICall;

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T> { m_Func = func };
        }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
                m_Func = func;
            // A new call replaces the one still waiting: its result is dropped.
            LocalSteam.callResults.Remove(m_hAPICall);
            m_hAPICall = hAPICall.m_SteamAPICall;
            if (m_hAPICall != 0)
                LocalSteam.callResults[m_hAPICall] = data => { m_hAPICall = 0; m_Func?.Invoke((T)data, false); };
        }
    }
}
