/*
 * Horizontal and vertical alignments use distinct power-of-two values with no shared bits.
 */
namespace EntitiesNS
{
    public enum HAlignment
    {
        LEFT = 1,
        CENTER = 2,
        RIGHT = 4,
        JUSTIFIED = 8
    }

    public enum VAlignment
    {
        TOP = 256,
        MIDDLE = 512,
        BOTTOM = 1024,
        BASELINE = 2048
    }
}
