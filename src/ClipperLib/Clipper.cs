namespace ClipperLib
{
    enum Direction { dRightToLeft, dLeftToRight };

    enum EdgeSide { esLeft, esRight };
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
    public enum PolyType { ptSubject, ptClip };
    //By far the most widely used filling rules for polygons are EvenOdd
    //and NonZero, sometimes called Alternate and Winding respectively.
    //http://glprogramming.com/red/chapter11.html
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative };

    /// <summary>
    /// Corner style used when offsetting paths.
    /// </summary>
    public enum JoinType { jtSquare, jtRound, jtMiter };
    /// <summary>
    /// The closed types offset whole loops; the open types also choose how line ends are capped.
    /// </summary>
    public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound };
}
