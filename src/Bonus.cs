/*
 * Declares Bonus, a serializable class with no fields or methods.
 */
using System;

namespace Arkanoid
{
    [Serializable]
    public class Bonus
    {
    }
}
