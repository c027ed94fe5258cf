/*
 * Collects hardness pieces for a project and writes them out as JSON. Each piece holds its foot,
 * hardness, ID and border outline. AddPiece takes the piece name from the entity's EntityData and
 * its outline from ZoneHelper.GetBorderPoints. Export then serializes whatever object it is given.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Newtonsoft.Json;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.IO;

namespace PrideVik.LIB.Classes
{
    internal class PrintableHardnessInfo
    {
        public string ProjectID { get; set; }
        public string LeftBaseHardness { get; set; }
        public string RightBaseHardness { get; set; }

        public List<PrintableHardnessPiece> Pieces { get; set; }

        public PrintableHardnessInfo(string projectID)
        {
            Pieces = new List<PrintableHardnessPiece>();
            ProjectID = projectID;
        }


        public void AddPiece(string foot, string hardness, string pieceID, Entity entity)
        {
            PrintableHardnessPiece piece = new PrintableHardnessPiece();
            piece.Foot = foot;
            piece.Name = entity.EntityData.ToString();
            piece.Hardness = hardness;
            piece.PieceUniqueID = pieceID;
            piece.Points = new List<Point3D>();

            List<Point3D> points = ZoneHelper.GetBorderPoints(entity);
            foreach (var point in points)
            {
                // Points are flattened onto the XY plane, so (2, 5, 7) is stored as (2, 5, 0).
                piece.Points.Add(new Point3D { X = point.X, Y = point.Y, Z = 0 });
            }

            Pieces.Add(piece);
        }

        public void Export(string path, PrintableHardnessInfo info)
        {
            try
            {
                // The info argument is what gets serialized, which need not be this instance.
                string json = JsonConvert.SerializeObject(info);
                File.WriteAllText(path, json);
            }
            catch (Exception er)
            {
                // Serialization or file-write exceptions are caught here and handed to
                // LogManager.ParseError.
                LogManager.ParseError(er, "ExportJson", false);
            }
        }
    }

    internal class PrintableHardnessPiece
    {
        public string Name { get; set; }

        public string Hardness { get; set; }

        public string Foot { get; set; }

        public string PieceUniqueID { get; set; }

        public List<Point3D> Points { get; set; }
    }
}
