// Stand-in for the imaging engine's pattern types (Iolite), which are served nowhere: a segment
// of a pattern and its vertices, as Precognition fills them.
namespace Iolite
{
    public class CellPoint
    {
        public double x;
        public double y;

        public CellPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class Pattern
    {
        public string name;
        public double rep_rate;
        public double spot_size;
        public double speed;
        public double time_after;
        public double time_before;
        public bool is_slit;
        public CellPoint[] vertices;

        public Pattern(string name)
        {
            this.name = name;
        }
    }
}
