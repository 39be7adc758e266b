// Placeholder: the parameters and technique MenuOption sets.
float4x4 World;
float4x4 View;
float4x4 Projection;
float3 EyePosition;
float3 DirLight0Direction;
float3 DirLight0DiffuseColor;
float3 DiffuseColor;
float Alpha;
bool UseMask;
bool UseKey;
float Offset;
texture BasicTexture1;
texture BasicTexture2;
texture MaskTexture;

technique MenuEffect { pass P0 { } }
