/*
 * Converts strings to enum values, checks whether a string names an enum value, and maps Direction
 * values to an orientation, a unit vector and the opposite direction. It can also derive a
 * Direction from an orientation and a signed delta. Any value other than the four directions maps
 * to none or to Vector2.zero.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Template.Helpers
{
    public static class EnumExtensions
    {
        public static T ToEnum<T>(this string value)
        {
            // Enum.Parse in this overload is case-sensitive and throws ArgumentException for a
            // name that is not defined. IsEnum tests a name without throwing.
            return (T)Enum.Parse(typeof(T), value);
        }

        public static bool CheckEnum<T>(this string txt, params T[] values)
        {
            // The text is parsed with ToEnum, so an unknown name throws instead of returning
            // false.
            return values.Contains(txt.ToEnum<T>());
        }

        // Check if STRING is an enum value name of given of EnumType T typ
        public static bool IsEnum<T>(this string txt)
        {
            // Exact, case-sensitive name match against the declared names, so a numeric string
            // such as "1" gives false.
            return Enum.GetNames(typeof(T)).ToList().Contains(txt);
        }

        public static Orientation ToOrientation(this Direction direction)
        {
            return direction == Direction.left || direction == Direction.right ? Orientation.horizontal :
                direction == Direction.up || direction == Direction.down ? Orientation.vertical : Orientation.none;
        }

        public static Vector2 ToVector2(this Direction direction)
        {
            return direction == Direction.up ? Vector2.up :
                direction == Direction.down ? Vector2.down :
                direction == Direction.left ? Vector2.left :
                direction == Direction.right ? Vector2.right :
                Vector2.zero;
        }

        public static Direction DirectionFromDelta(this Orientation orientation, float delta)
        {
            // A positive delta gives right or up and a negative one gives left or down, while zero
            // gives none. Any orientation other than horizontal, none included, counts as
            // vertical. For example, vertical with -3 gives down.
            return delta > 0 ?
                (orientation == Orientation.horizontal ? Direction.right : Direction.up) :
                delta < 0 ?
                orientation == Orientation.horizontal ? Direction.left : Direction.down : Direction.none;
        }

        public static Direction Invert(this Direction direction)
        {
            // Swaps up with down and left with right; none and any other value give none.
            return direction == Direction.up ? Direction.down :
                direction == Direction.down ? Direction.up :
                direction == Direction.left ? Direction.right :
                direction == Direction.right ? Direction.left : Direction.none;
        }
    }
}
