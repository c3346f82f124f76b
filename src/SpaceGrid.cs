using System;
using System.Collections.Generic;

/// <summary>
/// This class is used to model a two dimensional discretized space. The space's area extends from (fMinX, fMinY) to (fMaxX, fMaxY). The space is
/// discretized into square of size fGridSize. A model is added to the cell in which its position lies. A cell can contain an unlimited number of
/// models. This class provides fast methods to access all models close to a certain position. 
/// </summary>
public class SpaceGrid<TModel> where TModel : Model
{
    /// <summary>
    /// Per-model links for a doubly linked list threaded through the grid cells; m_nOldIndex is the
    /// cell the model currently sits in.
    /// </summary>
    public class ModelInGridData
    {
        public int    m_nOldIndex;
        public Model  m_prevModel;
        public Model  m_nextModel;
    }
    
    protected FixedPoint  m_fGridSize;
    protected FixedPoint  m_fMinX;
    protected FixedPoint  m_fMaxX;
    protected FixedPoint  m_fMinY;
    protected FixedPoint  m_fMaxY;
    protected int         m_nIndexMinX;
    protected int         m_nIndexMaxX;
    protected int         m_nIndexMinY;
    protected int         m_nIndexMaxY;
    protected int         m_nIndexInRowCount;
    protected Model[]     m_allModelsGrid;

    //
    // Public
    //
    public SpaceGrid(FixedPoint fMinX, FixedPoint fMaxX, FixedPoint fMinY, FixedPoint fMaxY, FixedPoint fGridSize)
    {
        m_fGridSize = fGridSize;
        m_fMinX = fMinX;
        m_fMaxX = fMaxX;
        m_fMinY = fMinY;
        m_fMaxY = fMaxY;
        m_nIndexMinX = MathFixed.RoundToInt(m_fMinX / m_fGridSize);
        m_nIndexMaxX = MathFixed.RoundToInt(m_fMaxX / m_fGridSize);
        m_nIndexMinY = MathFixed.RoundToInt(m_fMinY / m_fGridSize);
        m_nIndexMaxY = MathFixed.RoundToInt(m_fMaxY / m_fGridSize);
        // Bounds are inclusive, so 0..100 with grid size 10 gives 11 cells per row.
        m_nIndexInRowCount = m_nIndexMaxX - m_nIndexMinX + 1;
        int nCellCount = m_nIndexInRowCount * (m_nIndexMaxY - m_nIndexMinY + 1);
        m_allModelsGrid = new Model[nCellCount];
    }

    /// <summary>
    /// 1. first this function deletes the model from the old location in the grid 2. then it inserts it at the location corresponding to the new
    /// 3. position.
    /// </summary>
    public void UpdateModelPosition(TModel model)
    {
        // Positions outside the area are clamped into the border cells rather than rejected.
        int nIndexX = Math.Min(Math.Max(m_nIndexMinX, MathFixed.RoundToInt(model.Position.x / m_fGridSize)), m_nIndexMaxX) - m_nIndexMinX;
        int nIndexY = Math.Min(Math.Max(m_nIndexMinY, MathFixed.RoundToInt(model.Position.y / m_fGridSize)), m_nIndexMaxY) - m_nIndexMinY;
        int nCell = nIndexY * m_nIndexInRowCount + nIndexX;
        SpaceGrid<Model>.ModelInGridData data = model.InGridData;

        // A model staying in its cell is left untouched, keeping the list order stable.
        if (data.m_nOldIndex == nCell)
            return;

        // A null previous link means this model is the head of its cell's list, so the cell slot
        // must be updated.
        if (data.m_prevModel == null)
        {
            // We removed the first model of the linked list.
            m_allModelsGrid[data.m_nOldIndex] = data.m_nextModel;
            if (data.m_nextModel != null)
                data.m_nextModel.InGridData.m_prevModel = null;
        }
        else
        {
            data.m_prevModel.InGridData.m_nextModel = data.m_nextModel;
            if (data.m_nextModel != null)
                data.m_nextModel.InGridData.m_prevModel = data.m_prevModel;
        }
        
        data.m_nOldIndex = nCell;
        // The model is pushed to the front of the new cell's list.
        data.m_nextModel = m_allModelsGrid[nCell];

        if (m_allModelsGrid[nCell] != null)
            m_allModelsGrid[nCell].InGridData.m_prevModel = model;
        
        data.m_prevModel = null;
        m_allModelsGrid[nCell] = model;
    }

    /// <summary>
    /// New models always start in cell 0 regardless of position; UpdateModelPosition must be called
    /// to place them correctly.
    /// </summary>
    public void AddModel(TModel model)
    {
        model.InGridData = new SpaceGrid<Model>.ModelInGridData();
        model.InGridData.m_nOldIndex = 0;
        model.InGridData.m_nextModel = m_allModelsGrid[0];
        
        if (m_allModelsGrid[0] != null)
            m_allModelsGrid[0].InGridData.m_prevModel = model;
            
        model.InGridData.m_prevModel = null;
        m_allModelsGrid[0] = model;
    }

    public void RemoveModel(TModel model)
    {
        SpaceGrid<Model>.ModelInGridData data = model.InGridData;

        if (data.m_prevModel == null)
        {
            // We removed the first model of the linked list.
            m_allModelsGrid[data.m_nOldIndex] = data.m_nextModel;
            if (data.m_nextModel != null)
                data.m_nextModel.InGridData.m_prevModel = null;
        }
        else
        {
            data.m_prevModel.InGridData.m_nextModel = data.m_nextModel;
            if (data.m_nextModel != null)
                data.m_nextModel.InGridData.m_prevModel = data.m_prevModel;
        }

        // After removal InGridData is null, so the model must be added again before any update.
        model.InGridData = null;
    }

    /// <summary>
    /// Yields models in the 3x3 block of cells around the position, clipped at the grid border;
    /// callers still need their own distance test.
    /// </summary>
    public IEnumerable<TModel> FindAllModelsCloseToPos(FixedVector3 vPos)
    {
        int nIndexX = MathFixed.RoundToInt(vPos.x / m_fGridSize);
        int nIndexY = MathFixed.RoundToInt(vPos.y / m_fGridSize);
        int nIndexX1 = Math.Max(m_nIndexMinX, nIndexX - 1) - m_nIndexMinX;
        int nIndexX2 = Math.Min(m_nIndexMaxX, nIndexX + 1) - m_nIndexMinX;
        int nIndexY1 = Math.Max(m_nIndexMinY, nIndexY - 1) - m_nIndexMinY;
        int nIndexY2 = Math.Min(m_nIndexMaxY, nIndexY + 1) - m_nIndexMinY;

        for (nIndexY = nIndexY1; nIndexY <= nIndexY2; nIndexY++)
            for (nIndexX = nIndexX1; nIndexX <= nIndexX2; nIndexX++)
            {
                // Unlike UpdateModelPosition, the centre index is not clamped, so a position far
                // outside may yield no cells.
                int  nCell = nIndexY * m_nIndexInRowCount + nIndexX;
                Model  model = m_allModelsGrid[nCell];

                while (model != null)
                {
                    yield return (TModel)model;
                    model = model.InGridData.m_nextModel;
                }
            }
    }
}
