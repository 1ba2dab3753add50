/*
 * Lays listed descriptors into a grid-sized array by cell, skipping off-grid ones; a later
 * descriptor on a shared cell overwrites earlier ones.
 */
using UnityEngine;
using System.Collections.Generic;


public class FloorMap {    
    private FloorDesc[,] map;

    public FloorMap( List<FloorDesc> floorList ) {
        this.map = new FloorDesc[FloorConfig.FloorGridSizeX, FloorConfig.FloorGridSizeZ];
        foreach( FloorDesc desc in floorList ) {
            if( FloorGridUtil.IsInsideGrid( desc.gridX, desc.gridZ ) ) {
                this.map[desc.gridX, desc.gridZ] = desc;
            }
        }
    }
}
