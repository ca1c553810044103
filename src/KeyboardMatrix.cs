/*
 * Moves keyboard focus across a list of menu buttons, using one KeyboardMatrix per button in a
 * list indexed in step with the buttons. Each direction field picks a move rule: 0 keeps focus,
 * and -1 or 1 scans backward or forward to the nearest button active in the hierarchy. Any other
 * value jumps exactly that many places. Any picks a starting button by priority, and Validate
 * drops a focus index whose button has gone inactive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class KeyboardMatrix
{
    /// <summary>
    /// Up, Down, Left and Right read these values; a field left at its default 0 blocks that
    /// direction.
    /// </summary>
    public int i_up, i_down, i_left, i_right;
    /// <summary>
    /// Only Any reads this, and a value of -1 or lower can never be chosen there.
    /// </summary>
    public int i_priority;

    public KeyboardMatrix()
    {
    }

    /// <summary>
    /// Each setter returns the same object so calls chain, as in Empty().SetDown(1).SetPriority(2).
    /// </summary>
    public KeyboardMatrix SetPriority(int _i)
    {
        i_priority = _i;
        return this;
    }

    public KeyboardMatrix SetUp(int _i)
    {
        i_up = _i;
        return this;
    }

    public KeyboardMatrix SetDown(int _i)
    {
        i_down = _i;
        return this;
    }

    public KeyboardMatrix SetLeft(int _i)
    {
        i_left = _i;
        return this;
    }

    public KeyboardMatrix SetRight(int _i)
    {
        i_right = _i;
        return this;
    }

    /// <summary>
    /// Left scans backward and right scans forward, while up and down stay 0, so vertical keys keep
    /// focus.
    /// </summary>
    public static KeyboardMatrix Horizontal()
    {
        return new KeyboardMatrix()
        {
            i_left = -1,
            i_right = 1
        };
    }
    public static KeyboardMatrix Vertical()
    {
        return new KeyboardMatrix()
        {
            i_up = -1,
            i_down = 1
        };
    }

    public static KeyboardMatrix Both()
    {
        return new KeyboardMatrix()
        {
            i_left = -1,
            i_right = 1,
            i_up = -1,
            i_down = 1
        };
    }

    public static KeyboardMatrix Empty()
    {
        return new KeyboardMatrix()
        {
        };
    }

    /// <summary>
    /// _mat[_current] must exist, so the matrix list needs an entry for every button and _current
    /// must be a valid index.
    /// </summary>
    public static int Up(int _current, List<GenericMenuViewBtn> _btns, List<KeyboardMatrix> _mat)
    {
        KeyboardMatrix _m = _mat[_current];

        if (_m.i_up == 0)
        {

            return _current;
        }
        else if (_m.i_up == -1)
        {
            // Skips inactive buttons: from index 4, with 3 inactive and 2 active, focus moves to
            // 2; with nothing active below, it stays at 4.
            for (int i = _current - 1; i >= 0; i--)
            {
                if (_btns[i].gameObject.activeInHierarchy)
                {
                    return i;
                }
            }

            return _current;
        }
        else if (_m.i_up == 1)
        {
            for (int i = _current + 1; i < _btns.Count; i++)
            {
                if (_btns[i].gameObject.activeInHierarchy)
                {
                    return i;
                }
            }

            return _current;
        }

        // Any other value is a fixed offset with no skipping: i_up = -2 from index 5 gives 3 only
        // if button 3 is active, otherwise focus stays at 5.
        int x = _current + _m.i_up;
        if (x >= 0 && x < _btns.Count && _btns[x].gameObject.activeInHierarchy)
        {
            return x;
        }


        return _current;
    }

    /// <summary>
    /// Same rules as Up, applied to i_down.
    /// </summary>
    public static int Down(int _current, List<GenericMenuViewBtn> _btns, List<KeyboardMatrix> _mat)
    {

        KeyboardMatrix _m = _mat[_current];

        if (_m.i_down == 0)
        {

            return _current;
        }
        else if (_m.i_down == -1)
        {
            for (int i = _current - 1; i >= 0; i--)
            {
                if (_btns[i].gameObject.activeInHierarchy)
                {
                    return i;
                }
            }

            return _current;
        }
        else if (_m.i_down == 1)
        {
            for (int i = _current + 1; i < _btns.Count; i++)
            {
                if (_btns[i].gameObject.activeInHierarchy)
                {
                    return i;
                }
            }

            return _current;
        }

        int x = _current + _m.i_down;

        if (x >= 0 && x < _btns.Count && _btns[x].gameObject.activeInHierarchy)
        {
            return x;
        }

        return _current;
    }

    public static int Left(int _current, List<GenericMenuViewBtn> _btns, List<KeyboardMatrix> _mat)
    {

        KeyboardMatrix _m = _mat[_current];

        if (_m.i_left == 0)
        {
            return _current;
        }
        if (_m.i_left == -1)
        {
            for (int i = _current - 1; i >= 0; i--)
            {
                if (_btns[i].gameObject.activeInHierarchy)
                {
                    return i;
                }
            }

            return _current;
        }
        else if (_m.i_left == 1)
        {
            for (int i = _current + 1; i < _btns.Count; i++)
            {
                if (_btns[i].gameObject.activeInHierarchy)
                {
                    return i;
                }
            }

            return _current;
        }

        // The range check keeps the index inside the list, so an offset past either end leaves
        // focus in place.
        int x = _current + _m.i_left;
        if (x >= 0 && x < _btns.Count && _btns[x].gameObject.activeInHierarchy)
        {
            return x;
        }


        return _current;
    }

    public static int Right(int _current, List<GenericMenuViewBtn> _btns, List<KeyboardMatrix> _mat)
    {
        KeyboardMatrix _m = _mat[_current];

        if (_m.i_right == 0)
        {

            return _current;
        }
        else if (_m.i_right == -1)
        {
            for (int i = _current - 1; i >= 0; i--)
            {
                if (_btns[i].gameObject.activeInHierarchy)
                {
                    return i;
                }
            }

            return _current;
        }
        else if (_m.i_right == 1)
        {
            for (int i = _current + 1; i < _btns.Count; i++)
            {
                if (_btns[i].gameObject.activeInHierarchy)
                {
                    return i;
                }
            }

            return _current;
        }

        int x = _current + _m.i_right;

        if (x >= 0 && x < _btns.Count && _btns[x].gameObject.activeInHierarchy)
        {
            return x;
        }


        return _current;
    }

    /// <summary>
    /// Returns the active button with the highest priority; the strict comparison keeps the
    /// earliest index on ties, and -1 comes back when no active button has a priority above -1.
    /// </summary>
    public static int Any(List<GenericMenuViewBtn> _btns, List<KeyboardMatrix> _mat)
    {
        int x = -1;
        int y = -1;

        for (int i = 0; i < _btns.Count; i++)
        {

            if (_btns[i].gameObject.activeInHierarchy && y < _mat[i].i_priority)
            {
                y = _mat[i].i_priority;
                x = i;
            }

        }

        return x;
    }

    /// <summary>
    /// Returns -1 only when the index is in range and its button is inactive; an out-of-range
    /// index, such as -1, comes back unchanged.
    /// </summary>
    public static int Validate(int _current, List<GenericMenuViewBtn> _btns, List<KeyboardMatrix> _mat)
    {
        if (_current >= 0 && _current < _btns.Count)
        {
            if (!_btns[_current].gameObject.activeInHierarchy)
            {
                return -1;

            }
        }
        return _current;
    }
}
