// Placeholder: the parameters and technique that InstancedModelPart sets.
float4x4 View;
float4x4 Projection;
int VertexCount;
float4x4 InstanceTransforms[40];
float3 InstanceColors[40];

technique VFetchInstancing { pass P0 { } }
