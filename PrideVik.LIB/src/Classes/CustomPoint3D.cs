using System;
using devDept.Geometry;
using static PrideVik.LIB.Classes.CustomPoint3D;

namespace PrideVik.LIB.Classes
{
    [Serializable]
    public class CustomPoint3D
    {
        public bool Visible { get; set; } // Indique si le point est visible
        /// <summary>
        /// Status is left to the caller elsewhere; only constructors and PointToCustomPoint set it,
        /// always to Initial unless a status is passed.
        /// </summary>
        public StatusEnum Status { get; set; } // Statut du point 0 : Initial, 1 : Modifié, 2 : Validé
        public string Name { get; set; }
        public double X { get; set; } // Coordonnée X
        public double Y { get; set; } // Coordonnée Y
        public double Z { get; set; } // Coordonnée Z
        public double Angle { get; set; }
        public int Index { get; set; }

        /// <summary>
        /// Renvoie un CustomPoint3D par défaut
        /// </summary>
        public CustomPoint3D()
        {
            // Same defaults as the coordinate constructor, so a point built either way starts
            // visible and Initial.
            Status = StatusEnum.Initial;
            Visible = true;
        }

        /// <summary>
        /// Convertit un CustomPoint3D en Point3D
        /// </summary>
        /// <param name="point">CustomPoint3D à convertir</param>
        /// <returns>CustomPoint3D converti en Point3D</returns>
        public static Point3D CustomPointToPoint(CustomPoint3D point)
        {
            return new Point3D(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// Retourne une copie du CustomPoint3D en Point3D
        /// </summary>
        /// <param name="deltaX">Ajout à l'axe des X</param>
        /// <param name="deltaY">Ajout à l'axe des Y</param>
        /// <param name="deltaZ">Ajout à l'axe des Z</param>
        /// <returns></returns>
        public Point3D ToPoint3D(double deltaX = 0.0, double deltaY = 0.0, double deltaZ = 0.0)
        {
            return new Point3D(X + deltaX, Y + deltaY, Z + deltaZ);
        }

        /// <summary>
        /// Convertit un Point3D en CustomPoint3D
        /// </summary>
        /// <param name="point">Point 3D à convertir</param>
        /// <returns>Point3D converti en CustomPoint3D</returns>
        public static CustomPoint3D PointToCustomPoint(Point3D point, StatusEnum status)
        {
            // A null Point3D gives a point at the origin with Initial status, never null, so
            // callers cannot tell a missing point from a real one at 0,0,0; the status argument is
            // ignored in that case.
            return point != null ? new CustomPoint3D(point.X, point.Y, point.Z) { Status = status } : new CustomPoint3D(0, 0, 0);
        }

        /// <summary>
        /// Initialise un CustomPoint3D à partir de coordonnées x y et z
        /// </summary>
        /// <param name="x">Coord X</param>
        /// <param name="y">Coord Y</param>
        /// <param name="z">Coord Z</param>
        public CustomPoint3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
            Status = StatusEnum.Initial;
            Visible = true;
        }

        /// <summary>
        /// Retourne le nom en français du nom complet du point
        /// </summary>
        /// <param name="name">Nom en Anglais</param>
        /// <returns>Nom en français</returns>
        public static string TranslateLabelName(string name)
        {
            string translated = "";
            // foot is always empty here, so every French label ends with a trailing space.
            string foot = "";
            switch (name)
            {
                case "FirstMet": translated = "M1 " + foot; break;
                case "FifthMet": translated = "M5 " + foot; break;
                case "HeelCenter": translated = "Centre talonier " + foot; break;
                case "ToeTip": translated = "Phalange distale 1 " + foot; break;
                case "HeelTip": translated = "Arrière talon " + foot; break;
                case "MedForeFoot": translated = "médial avant pied " + foot; break;
                case "LatForeFoot": translated = "latéral avant pied " + foot; break;
                case "MedHeel": translated = "médial talon " + foot; break;
                case "LatHeel": translated = "latéral talon " + foot; break;
                case "Arch": translated = "Voûte " + foot; break;
                case "LatArch": translated = "Latérale vôute " + foot; break;
                case "MedToe": translated = "médial pousse " + foot; break;
                // Lateral and medial Chopart share one label, as do the two LisFranc points, so
                // the label alone cannot tell them apart.
                case "LateralChopart": translated = "Art. médio-tarsienne " + foot; break;
                case "MedialChopart": translated = "Art. médio-tarsienne " + foot; break;
                case "LateralLisFranc": translated = "Art. tarsométatarsienne " + foot; break;
                case "MedialLisFranc": translated = "Art. tarsométatarsienne " + foot; break;
                case "LisFrancCenter": translated = "Limite ARC  " + foot; break;
                case "ArchWidthExtern": translated = "Largeur Voute ext. " + foot; break;
                case "ArchWidthMiddle": translated = "Largeur Voute int. " + foot; break;
                // Any name not listed, including null, yields "?" rather than an empty string.
                default: return "?";
            }
            return translated;
        }

        /// <summary>
        /// The numeric values are fixed so stored points keep their meaning; do not renumber.
        /// </summary>
        public enum StatusEnum
        {
            Initial = 0,
            Modified = 1,
            Validated = 2
        }
    }
}
