/*
 * Defines one GaussPrjBaseNew subclass per spheroid, plus the Spheroid enum that GetEllipseArea
 * passes to CoordinateFactory. Each constructor assigns the radius, flattening and eccentricity
 * fields, then calls its own Initialization. Initialization derives ParamA through ParamE from
 * ParaE1 and assigns five literal k constants. The four Initialization bodies share identical
 * series formulas and differ only in the k literals.
 */
using System.Data.SqlTypes;

namespace TALDAVEL.Framework.AE.GaussCalculate
{
    /// <summary>
    /// 椭球参数初始化
    /// </summary>
    public class SphBeijing54 : GaussPrjBaseNew
    {
        /// <summary>
        /// The order matters: ParaE1 must be assigned before Initialization runs, because every
        /// derived ParamA–ParamE value is computed from it.
        /// </summary>
        public SphBeijing54()
        {
            aRadius = 6378245.0M;
            bRadius = 6356863.018773M;
            ParaAF = 0.0033523298692591350988937311m;
            ParaE1 = 0.006693421622966M;
            ParaE2 = 0.006738525414683M;

            this.Initialization();
        }

        /// <summary>
        /// Public, so it can be called again after ParaE1 changes; the k constants are literals and
        /// do not follow such a change.
        /// </summary>
        public void Initialization()
        {
			
            decimal para_e1 = this.ParaE1;
            // Coefficients are 1/2, 3/8, 5/16 and 35/128, the binomial series of 1/sqrt(1 −
            // ParaE1) cut after the fourth power; with the CGCS2000 ParaE1 of about 0.0066944 it
            // gives about 1.003364.
            this.ParamA = 1 + (0.5M * para_e1) + (0.375M * para_e1 * para_e1) + (0.3125M * para_e1 * para_e1 * para_e1) + (0.2734375M * para_e1 * para_e1 * para_e1 * para_e1);
            // Coefficients are 1/6, 3/16, 3/16 and 35/192 of successive powers of ParaE1.
            this.ParamB = (0.1666666666666666666666666667m * para_e1) + (0.1875M * para_e1 * para_e1) + (0.1875M * para_e1 * para_e1 * para_e1) + (0.1822916666666666666666666667m * para_e1 * para_e1 * para_e1 * para_e1);
            // Coefficients are 3/80, 1/16 and 5/64 on ParaE1 squared through the fourth power, so
            // this term is already about 1e-6 in size.
            this.ParamC = (0.0375M * para_e1 * para_e1) + (0.0625M * para_e1 * para_e1 * para_e1) + (0.078125M * para_e1 * para_e1 * para_e1 * para_e1);
            // Coefficients are 1/112 and 5/256; only cubic and quartic powers remain, so the value
            // is of order 1e-8.
            this.ParamD = (0.0089285714285714285714285714m * para_e1 * para_e1 * para_e1) + (0.01953125M * para_e1 * para_e1 * para_e1 * para_e1);
            // Only the quartic term, 5/2304 of ParaE1 to the fourth power, is kept.
            this.ParamE = (0.0021701388888888888888888889m * para_e1 * para_e1 * para_e1 * para_e1);
            // k0–k4 are fixed per spheroid and are not derived from the fields set in the
            // constructor.
            this.k0 = 0.00000015704606412328m;
            this.k1 = 0.0050517739022239m;
            this.k2 = 0.0000298386752283591m;
            this.k3 = 0.000000241494993893447m;
            this.k4 = 0.00000000217935450179862m;
        }
    }

    /// <summary>
    /// 椭球参数初始化
    /// </summary>
    public class SphCGCS2000 : GaussPrjBaseNew
    {
        public SphCGCS2000()
        {
            aRadius = 6378137.0M;
            bRadius = 6356752.31414036M;
            // Same semi-major radius as WGS84 below but a slightly different flattening and
            // ParaE1, so the two classes yield slightly different areas.
            ParaAF = 0.0033528106811823189354341461m;
            ParaE1 = 0.0066943800229M;
            ParaE2 = 0.00673949677548M;

            this.Initialization();
        }

        public void Initialization()
        {
            decimal para_e1 = this.ParaE1;
            this.ParamA = 1 + (0.5M * para_e1) + (0.375M * para_e1 * para_e1) + (0.3125M * para_e1 * para_e1 * para_e1) + (0.2734375M * para_e1 * para_e1 * para_e1 * para_e1);
            this.ParamB = (0.1666666666666666666666666667m * para_e1) + (0.1875M * para_e1 * para_e1) + (0.1875M * para_e1 * para_e1 * para_e1) + (0.1822916666666666666666666667m * para_e1 * para_e1 * para_e1 * para_e1);
            this.ParamC = (0.0375M * para_e1 * para_e1) + (0.0625M * para_e1 * para_e1 * para_e1) + (0.078125M * para_e1 * para_e1 * para_e1 * para_e1);
            this.ParamD = (0.0089285714285714285714285714m * para_e1 * para_e1 * para_e1) + (0.01953125M * para_e1 * para_e1 * para_e1 * para_e1);
            this.ParamE = (0.0021701388888888888888888889m * para_e1 * para_e1 * para_e1 * para_e1);
            // These k values are identical to those in SphCGCS2000Glod.
            this.k0 = 0.000000157048761144159m;
            this.k1 = 0.00505250178820567m;
            this.k2 = 0.0000298472900956587m;
            this.k3 = 0.000000241626669230084m;
            this.k4 = 0.00000000222241238938534m;
        }
    }

    /// <summary>
    /// 椭球参数初始化
    /// </summary>
    public class SphWGS84 : GaussPrjBaseNew
    {
        public SphWGS84()
        {
            aRadius = 6378137.0M;
            bRadius = 6356752.3142451M;
            ParaAF = 0.0033528106647474807198455286m;
            ParaE1 = 0.00669437999013M;
            ParaE2 = 0.00673949674227M;

            this.Initialization();
        }

        public void Initialization()
        {
            decimal para_e1 = this.ParaE1;
            this.ParamA = 1 + (0.5M * para_e1) + (0.375M * para_e1 * para_e1) + (0.3125M * para_e1 * para_e1 * para_e1) + (0.2734375M * para_e1 * para_e1 * para_e1 * para_e1);
            this.ParamB = (0.1666666666666666666666666667m * para_e1) + (0.1875M * para_e1 * para_e1) + (0.1875M * para_e1 * para_e1 * para_e1) + (0.1822916666666666666666666667m * para_e1 * para_e1 * para_e1 * para_e1);
            this.ParamC = (0.0375M * para_e1 * para_e1) + (0.0625M * para_e1 * para_e1 * para_e1) + (0.078125M * para_e1 * para_e1 * para_e1 * para_e1);
            this.ParamD = (0.0089285714285714285714285714m * para_e1 * para_e1 * para_e1) + (0.01953125M * para_e1 * para_e1 * para_e1 * para_e1);
            this.ParamE = (0.0021701388888888888888888889m * para_e1 * para_e1 * para_e1 * para_e1);
            // Differs from the CGCS2000 k constants only in the trailing digits, matching the
            // small ParaE1 difference.
            this.k0 = 0.000000157048761145568m;
            this.k1 = 0.00505250178784745m;
            this.k2 = 0.0000298472838130626m;
            this.k3 = 0.000000241599559341042m;
            this.k4 = 0.00000000218060713454033m;
        }
    }

    /// <summary>
    /// 椭球参数初始化
    /// </summary>
    public class SphXian80 : GaussPrjBaseNew
    {
        public SphXian80()
        {
            aRadius = 6378140.0M;
            bRadius = 6356755.29M;
            ParaAF = 0.0033528131778969144060323815m;
            ParaE1 = 0.00669438499958795M;
            ParaE2 = 0.00673950181947292M;

            this.Initialization();
        }

        public void Initialization()
        {
            decimal para_e1 = this.ParaE1;
            this.ParamA = 1 + (0.5M * para_e1) + (0.375M * para_e1 * para_e1) + (0.3125M * para_e1 * para_e1 * para_e1) + (0.2734375M * para_e1 * para_e1 * para_e1 * para_e1);
            this.ParamB = (0.1666666666666666666666666667m * para_e1) + (0.1875M * para_e1 * para_e1) + (0.1875M * para_e1 * para_e1 * para_e1) + (0.1822916666666666666666666667m * para_e1 * para_e1 * para_e1 * para_e1);
            this.ParamC = (0.0375M * para_e1 * para_e1) + (0.0625M * para_e1 * para_e1 * para_e1) + (0.078125M * para_e1 * para_e1 * para_e1 * para_e1);
            this.ParamD = (0.0089285714285714285714285714m * para_e1 * para_e1 * para_e1) + (0.01953125M * para_e1 * para_e1 * para_e1 * para_e1);
            this.ParamE = (0.0021701388888888888888888889m * para_e1 * para_e1 * para_e1 * para_e1);
            // As in the other classes, these literals must be kept in step by hand if the radius
            // fields are ever changed.
            this.k0 = 0.000000157048687472752m;
            this.k1 = 0.00505250559291393m;
            this.k2 = 0.0000298473350966158m;
            this.k3 = 0.000000241627215981336m;
            this.k4 = 0.00000000222241909461273m;

        }
    }

    /// <summary>
    /// 椭球类型
    /// </summary>
    public enum Spheroid
    {
        /// <summary>
        /// Members take the implicit values 0 through 4 in declaration order, so reordering them
        /// changes any stored integer values.
        /// </summary>
        SphXian80,
        SphBeijing54,
        SphWGS84,
        SphCGCS2000,
        /// <summary>
        /// GetEllipseArea never selects this member; its branches pass only the four members above.
        /// </summary>
        SphCGCS2000Geo
    }
}
