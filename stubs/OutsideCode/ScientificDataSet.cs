// Stand-in for the Scientific DataSet library (Microsoft.Research.Science.Data), which NuGet does
// not serve: opens a NetCDF file named by a "msds:nc?file=PATH" URI and reads a variable's values
// through the system's libnetcdf.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Research.Science.Data
{
    public class DataSetUri
    {
        internal string FilePath { get; private set; }

        public static DataSetUri Create(string uri)
        {
            return new DataSetUri { FilePath = uri.Substring(uri.IndexOf("file=") + "file=".Length) };
        }
    }

    public class DataSet : IDisposable
    {
        private readonly string _path;

        private DataSet(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Nothing is opened here, so a missing file fails only at the first GetData, whereas the
        /// library's Open fails at once.
        /// </summary>
        public static DataSet Open(DataSetUri uri)
        {
            return new DataSet(uri.FilePath);
        }

        public Variable this[string name]
        {
            get { return new Variable(_path, name); }
        }

        /// <summary>
        /// Each read opens and closes the file itself, so no handle is left to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class Variable
    {
        private readonly string _path;
        private readonly string _name;

        internal Variable(string path, string name)
        {
            _path = path;
            _name = name;
        }

        /// <summary>
        /// The values as double[] for one dimension, or double[,] for two.
        /// </summary>
        public Array GetData()
        {
            int ncid, varid, ndims;
            NetCdf.Check(NetCdf.nc_open(_path, 0, out ncid));
            try
            {
                NetCdf.Check(NetCdf.nc_inq_varid(ncid, _name, out varid));
                NetCdf.Check(NetCdf.nc_inq_varndims(ncid, varid, out ndims));
                var dimids = new int[ndims];
                NetCdf.Check(NetCdf.nc_inq_vardimid(ncid, varid, dimids));
                var lengths = dimids.Select(d =>
                {
                    IntPtr len;
                    NetCdf.Check(NetCdf.nc_inq_dimlen(ncid, d, out len));
                    return (int)len;
                }).ToArray();
                // nc_get_var_double converts the stored values, so this always returns doubles,
                // where the library's GetData returns an array of the variable's own element type.
                var values = new double[lengths.Aggregate(1, (a, b) => a * b)];
                NetCdf.Check(NetCdf.nc_get_var_double(ncid, varid, values));
                if (ndims < 2)
                {
                    return values;
                }
                var grid = new double[lengths[0], lengths[1]];
                Buffer.BlockCopy(values, 0, grid, 0, values.Length * sizeof(double));
                return grid;
            }
            finally
            {
                NetCdf.nc_close(ncid);
            }
        }
    }

    internal static class NetCdf
    {
        internal static void Check(int status)
        {
            if (status != 0)
            {
                throw new InvalidOperationException("NetCDF error " + status);
            }
        }

        [DllImport("netcdf")] internal static extern int nc_open(string path, int mode, out int ncid);
        [DllImport("netcdf")] internal static extern int nc_close(int ncid);
        [DllImport("netcdf")] internal static extern int nc_inq_varid(int ncid, string name, out int varid);
        [DllImport("netcdf")] internal static extern int nc_inq_varndims(int ncid, int varid, out int ndims);
        [DllImport("netcdf")] internal static extern int nc_inq_vardimid(int ncid, int varid, int[] dimids);
        [DllImport("netcdf")] internal static extern int nc_inq_dimlen(int ncid, int dimid, out IntPtr len);
        [DllImport("netcdf")] internal static extern int nc_get_var_double(int ncid, int varid, double[] values);
    }
}
