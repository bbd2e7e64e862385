/*
 * A serializable EntityBase subtype with no members of its own.
 */
using System;

namespace RENVINIX.Atlas.Api.Model
{
    [Serializable]
    public class XAxisMapping : EntityBase
    {
    }
}
