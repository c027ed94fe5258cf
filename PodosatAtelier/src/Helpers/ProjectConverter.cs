/*
 * Turns local workshop records into the view models that the Podosat7 web service accepts: a
 * project, a hollowing or filling, a piece, and a thermo-piece. Each method builds a new service
 * object and copies the matching properties one for one. Only the project conversion changes
 * values, replacing some nulls with defaults. The conversion runs in one direction only, and
 * nothing is sent or saved here.
 */
using P7DataCenter;
using System;

namespace PodosatAtelier.Helpers
{
    /// <summary>
    /// Stateless helpers; each call returns a fresh service object and leaves its input unchanged.
    /// </summary>
    internal static class ProjectConverter
    {
        /// <summary>
        /// The project must not be null, and Proj_Date must have a value: reading .Value on an
        /// empty nullable throws InvalidOperationException.
        /// </summary>
        internal static PodosatControls.Podosat7WebService.SRV_WorkshopProjectVM LocalProjectToSrvProject(WorkshopProject project)
        {
            // Nullable local values get defaults here. ConfigurateurSemellesConfigID,
            // LeftTemplateOrder, MACTemplateID, MillingBlockID, ModelID and Price become 0 when
            // missing, Recover becomes false and ShoeNumber becomes byte 0. A project with no
            // MACTemplateID therefore arrives with 0. Every other field, RightTemplateOrder
            // included, is copied as it is.
            return new PodosatControls.Podosat7WebService.SRV_WorkshopProjectVM()
            {
                Proj_AcquisitionID = project.Proj_AcquisitionID,
                Proj_ClientAccountNumber = project.Proj_ClientAccountNumber,
                Proj_ConfigurateurSemellesConfigID = project.Proj_ConfigurateurSemellesConfigID ?? 0,
                Proj_Date = project.Proj_Date.Value,
                Proj_Description = project.Proj_Description,
                Proj_FinitionID = project.Proj_FinitionID,
                Proj_FormID = project.Proj_FormID,
                Proj_ID = project.Proj_ID,
                Proj_LeftBaseHardness = project.Proj_LeftBaseHardness,
                Proj_LeftTemplateOrder = project.Proj_LeftTemplateOrder ?? 0,
                Proj_MACTemplateID = project.Proj_MACTemplateID ?? 0,
                Proj_ManifacturingType = project.Proj_ManifacturingType,
                Proj_MillingBlockDeliveryStatus = project.Proj_MillingBlockDeliveryStatus,
                Proj_MillingBlockID = project.Proj_MillingBlockID ?? 0,
                Proj_MillingBlockImageName = project.Proj_MillingBlockImageName,
                Proj_MillingBlockName = project.Proj_MillingBlockName,
                Proj_ModelID = project.Proj_ModelID ?? 0,
                Proj_ModelName = project.Proj_ModelName,
                Proj_Name = project.Proj_Name,
                Proj_Price = project.Proj_Price ?? 0,
                Proj_Recover = project.Proj_Recover ?? false,
                Proj_RecoverComment = project.Proj_RecoverComment,
                Proj_RecoverMaterialID = project.Proj_RecoverMaterialID,
                Proj_RecoverMaterialThickness = project.Proj_RecoverMaterialThickness,
                Proj_Ref = project.Proj_Ref,
                Proj_RightBaseHardness = project.Proj_RightBaseHardness,
                Proj_RightTemplateOrder = project.Proj_RightTemplateOrder,
                Proj_SendPositifsToClient = project.Proj_SendPositifsToClient,
                Proj_ShippingDate = project.Proj_ShippingDate,
                Proj_ShoeNumber = project.Proj_ShoeNumber ?? Convert.ToByte(0),
                Proj_Source = project.Proj_Source,
                Proj_Status = project.Proj_Status,
                Proj_SubTemplateID = project.Proj_SubTemplateID,
                Proj_Template = project.Proj_Template,
                Proj_TemplateComment = project.Proj_TemplateComment,
                Proj_TemplateMaterialID = project.Proj_TemplateMaterialID,
                Proj_TemplateSurface = project.Proj_TemplateSurface,
                Proj_TemplateThickness = project.Proj_TemplateThickness,
                Proj_ThermoFormingType = project.Proj_ThermoFormingType,
                Proj_ThermoModelModified = project.Proj_ThermoModelModified,
                Proj_TransmissionDate = project.Proj_TransmissionDate,
                Proj_Type = project.Proj_Type,
                Proj_VATIncludedPrice = project.Proj_VATIncludedPrice,
                Proj_VelcroBand = project.Proj_VelcroBand
            };
        }

        /// <summary>
        /// Copies one hollowing or filling row into the service model. The input must not be null.
        /// </summary>
        internal static PodosatControls.Podosat7WebService.SRV_WorkshopProjectHollowingsVM LocalHollowingToSrvHollowing(WorkhshopProject_HollowingFilling hol)
        {
            // All ten fields are copied without defaults, so any null stays null on the service
            // side.
            return new PodosatControls.Podosat7WebService.SRV_WorkshopProjectHollowingsVM()
            {
                PrHf_Comment = hol.PrHf_Comment,
                PrHf_Foot = hol.PrHf_Foot,
                PrHf_ID = hol.PrHf_ID,
                PrHf_MACHollowingID = hol.PrHf_MACHollowingID,
                PrHf_MaterialDescription = hol.PrHf_MaterialDescription,
                PrHf_MaterialID = hol.PrHf_MaterialID,
                PrHf_Price = hol.PrHf_Price,
                PrHf_ProjectID = hol.PrHf_ProjectID,
                PrHf_Thickness = hol.PrHf_Thickness,
                PrHf_Type = hol.PrHf_Type
            };
        }

        /// <summary>
        /// Copies one project piece into the service model. The input must not be null.
        /// </summary>
        internal static PodosatControls.Podosat7WebService.SRV_WorkshopProjectPieceVM LocalPiecetoSrvPiece(WorkshopProject_Piece piece)
        {
            // All sixteen fields are copied unchanged, keeping the Prpi_ prefix on both sides.
            return new PodosatControls.Podosat7WebService.SRV_WorkshopProjectPieceVM()
            {
                Prpi_AboveTemplate = piece.Prpi_AboveTemplate,
                Prpi_CanPlaceAbove = piece.Prpi_CanPlaceAbove,
                Prpi_Comment = piece.Prpi_Comment,
                Prpi_Date = piece.Prpi_Date,
                Prpi_Foot = piece.Prpi_Foot,
                Prpi_FromConfigSemelle = piece.Prpi_FromConfigSemelle,
                Prpi_Hardness = piece.Prpi_Hardness,
                Prpi_ID = piece.Prpi_ID,
                Prpi_MaterialID = piece.Prpi_MaterialID,
                Prpi_Order = piece.Prpi_Order,
                Prpi_PieceDisplay = piece.Prpi_PieceDisplay,
                Prpi_PieceID = piece.Prpi_PieceID,
                Prpi_PieceType = piece.Prpi_PieceType,
                Prpi_Price = piece.Prpi_Price,
                Prpi_ProjectID = piece.Prpi_ProjectID,
                Prpi_Thickness = piece.Prpi_Thickness
            };
        }

        /// <summary>
        /// Copies one thermo-piece into the service model. The input must not be null.
        /// </summary>
        internal static PodosatControls.Podosat7WebService.SRV_WorkshopProjectThermopiecesVM LocalThermoPieceToSrvPiece(WorkshopProject_ThermoPieces piece)
        {
            // All twenty fields are copied unchanged; ThMp_CompositionID keeps its own prefix on
            // both sides, unlike the Thpi_ fields.
            return new PodosatControls.Podosat7WebService.SRV_WorkshopProjectThermopiecesVM()
            {
                ThMp_CompositionID = piece.ThMp_CompositionID,
                Thpi_Comment = piece.Thpi_Comment,
                Thpi_Foot = piece.Thpi_Foot,
                Thpi_ID = piece.Thpi_ID,
                Thpi_ImagePath = piece.Thpi_ImagePath,
                Thpi_MaterialCompatibilityID = piece.Thpi_MaterialCompatibilityID,
                Thpi_MaterialLength = piece.Thpi_MaterialLength,
                Thpi_MaterialName = piece.Thpi_MaterialName,
                Thpi_MaterialRef = piece.Thpi_MaterialRef,
                Thpi_MaterialWidth = piece.Thpi_MaterialWidth,
                Thpi_Order = piece.Thpi_Order,
                Thpi_PairID = piece.Thpi_PairID,
                Thpi_PieceDisplay = piece.Thpi_PieceDisplay,
                Thpi_PieceID = piece.Thpi_PieceID,
                Thpi_PieceType = piece.Thpi_PieceType,
                Thpi_Price = piece.Thpi_Price,
                Thpi_ProjectID = piece.Thpi_ProjectID,
                Thpi_Surface = piece.Thpi_Surface,
                Thpi_Thickness = piece.Thpi_Thickness,
                Thpi_UniqueID = piece.Thpi_UniqueID
            };
        }
    }
}
