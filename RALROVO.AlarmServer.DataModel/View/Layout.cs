/*
 * Serializable choice between the default view layout and the simple one.
 */
using System;

namespace RALROVO.AlarmServer.DataModel.View
{
    [Serializable]
    public enum Layout
    {
        Default,
        Simple
    }
}
