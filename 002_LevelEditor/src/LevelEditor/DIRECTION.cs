/*
 * Names four directions with fixed integer values: left 0, right 1, up 2, down 3.
 */
namespace LevelEditor
{
    public enum DIRECTION { LEFT = 0, RIGHT = 1, UP = 2, DOWN = 3 };
}
