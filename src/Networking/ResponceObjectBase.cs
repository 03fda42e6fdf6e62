using System;

namespace Networking
{
    /// <summary>
    /// Base of answers that RequestBase decodes as they are, from the body's JSON object.
    /// </summary>
    [Serializable]
    public class ResponceObjectBase
    {
    }
}
