/*
 * Wraps an array of ResultGame records under a data key, as a JSON envelope.
 */
using System;

[Serializable]
public class QuickLeaveResultData
{
    public ResultGame[] data;
}
